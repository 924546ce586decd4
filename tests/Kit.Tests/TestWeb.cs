using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Kit.Tests;

/// <summary>
/// An MVC app on the test server, with endpoint routing off and the routes given to UseMvc, as
/// the library is written for. Controllers and views come from this test assembly.
/// </summary>
public static class TestWeb
{
    public static IHost Start(Action<IRouteBuilder> routes,
        Action<IServiceCollection>? services = null,
        Action<IApplicationBuilder>? beforeMvc = null,
        Dictionary<string, string?>? settings = null,
        string? webRoot = null)
    {
        var host = new HostBuilder()
            .ConfigureAppConfiguration(config => config.AddInMemoryCollection(settings ?? new()))
            .ConfigureWebHost(web =>
            {
                web.UseTestServer();
                web.UseContentRoot(AppContext.BaseDirectory);
                if (webRoot != null) web.UseWebRoot(webRoot);
                web.ConfigureServices(s =>
                {
                    s.AddHttpContextAccessor();
                    s.AddMvc(o => o.EnableEndpointRouting = false).AddApplicationPart(typeof(TestWeb).Assembly);
                    services?.Invoke(s);
                });
                web.Configure(app =>
                {
                    beforeMvc?.Invoke(app);
                    app.UseMvc(routes);
                });
            })
            .Build();
        host.Start();
        return host;
    }

    public static HttpClient Client(this IHost host) => host.GetTestClient();
}
