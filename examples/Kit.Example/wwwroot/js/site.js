console.log('kit example');
