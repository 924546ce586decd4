/*
 * A small back end built on Kit.Helpers: MVC routes registered with AddController, a JSON action
 * reading an SQLite file through PrepareExecute, an action guarded by a security key, and a page
 * that uses the library's tag helpers.
 */
using Kit.Example.Controllers;
using Kit.Helpers;
using Kit.Helpers.Auth;
using Kit.Helpers.Log;
using Kit.Helpers.Routes;

var builder = WebApplication.CreateBuilder(args);
var configuration = new ConfigurationHelper(builder.Configuration);

builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton<ISecurityKeyService>(_ =>
{
    var keys = new SecurityKeyService();
    keys.RegisterKey("reports", configuration.GetAppSettingValue("SecurityKeys:Reports"));
    return keys;
});
builder.Services.AddSingleton<IConnectionString>(_ => new ConnectionString { Type = ConnectionStringType.SQLite, Value = configuration.GetConnectionString("Items") });
builder.Services.AddMvc(options =>
{
    options.EnableEndpointRouting = false;
    options.Filters.Add<SecurityKeyFilter>();
});

var app = builder.Build();
HttpContextCore.Configure(app.Services);
Directory.CreateDirectory(configuration.GetAppSettingValue("Log:PathFolder"));
Logger.Configure(app.Configuration);
HomeController.CreateItems(app.Services.GetRequiredService<IConnectionString>());

app.UseStaticFiles();
app.UseMvc(routes => routes.AddController<HomeController>()
    .ViewAction("", c => c.Index).NeedHttpGet()
    .JsonAction("api/items", c => c.Items).NeedHttpGet()
    .ContentAction("api/report", c => c.Report).NeedSecurityKey("reports"));

app.Run();
