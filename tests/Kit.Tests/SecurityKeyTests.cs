/*
 * Checks the security key service on its own and, through a test host, the filter that guards
 * routes marked with NeedSecurityKey. The host registers one key under "service", adds
 * SecurityKeyFilter to all MVC actions and sets Auth:ServiceUrl. Requests carry the key in the
 * X-Requested-Token header. A GET with the wrong key is redirected to the service's noaccess/get
 * with the query kept, a POST without a token gets 200 with a JSON body holding state 307 and the
 * noaccess/post address, and unmarked routes pass.
 */
using System.Net;
using Kit.Helpers.Auth;
using Kit.Helpers.Routes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Kit.Tests;

public class GuardedController : Controller
{
    public ContentResult Secret() => Content("secret");
    public ContentResult Open() => Content("open");
}

[Collection("static web state")]
public class SecurityKeyTests : IDisposable
{
    private readonly IHost _host;
    private readonly HttpClient _client;

    public SecurityKeyTests()
    {
        var keys = new SecurityKeyService();
        keys.RegisterKey("service", "s3cret");
        _host = TestWeb.Start(
            routes => routes.AddController<GuardedController>()
                .ContentAction("secret", c => c.Secret).NeedSecurityKey("service")
                .ContentAction("open", c => c.Open),
            services => services.AddSingleton<ISecurityKeyService>(keys).Configure<MvcOptions>(o => o.Filters.Add<SecurityKeyFilter>()),
            settings: new() { ["Auth:ServiceUrl"] = "http://auth.example.test" });
        _client = _host.Client();
    }

    public void Dispose() => _host.Dispose();

    private async Task<HttpResponseMessage> Send(HttpMethod method, string url, string? token = null)
    {
        var request = new HttpRequestMessage(method, url);
        if (token != null) request.Headers.Add("X-Requested-Token", token);
        return await _client.SendAsync(request);
    }

    [Fact]
    public void KeysAreRegisteredCheckedAndRead()
    {
        var service = new SecurityKeyService();
        // Registering "a" a second time replaces "one" with "two".
        service.RegisterKey("a", "one").RegisterKey("blank", " ").RegisterKey("a", "two");

        // Matching is exact and case-sensitive. Checking the key registered as a single space
        // against null passes, an unknown key name fails, and GetKey returns "" for an unknown
        // name.
        Assert.True(service.CheckKey("a", "two"));
        Assert.False(service.CheckKey("a", "one"));
        Assert.False(service.CheckKey("a", "TWO"));
        Assert.True(service.CheckKey("blank", null!));
        Assert.False(service.CheckKey("unknown", "two"));
        Assert.Equal(("two", ""), (service.GetKey("a"), service.GetKey("unknown")));
    }

    [Fact]
    public async Task GuardedRoutePassesWithTheRightTokenOnly()
    {
        var passed = await Send(HttpMethod.Get, "/secret", "s3cret");
        Assert.Equal("secret", await passed.Content.ReadAsStringAsync());

        var redirected = await Send(HttpMethod.Get, "/secret?x=1", "wrong");
        Assert.Equal(HttpStatusCode.Redirect, redirected.StatusCode);
        // The original query string is carried over to the redirect.
        Assert.Equal("http://auth.example.test/noaccess/get?x=1", redirected.Headers.Location!.ToString());

        var posted = await Send(HttpMethod.Post, "/secret?y=2");
        Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
        // For POST the filter answers 200 with JSON rather than a redirect, with state 307 and the
        // target address in the body.
        Assert.Equal("{\"state\":307,\"url\":\"http://auth.example.test/noaccess/post?y=2\"}", await posted.Content.ReadAsStringAsync());

        Assert.Equal("open", await (await Send(HttpMethod.Get, "/open")).Content.ReadAsStringAsync());
    }
}
