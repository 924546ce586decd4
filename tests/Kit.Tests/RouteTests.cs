/*
 * Registers routes for two test controllers through the fluent route helpers, starts a test host
 * with them and checks over HTTP that each action family returns its result and that method, body,
 * default, constraint, data-token and read-only rules are applied. The constructor builds a fresh
 * host for every test and Dispose stops it. Registration also fills the static ControllerMethods
 * catalogue, which the last test reads with Last so that the most recent entry for a template is
 * used when the template appears more than once.
 */
using System.Net;
using System.Text;
using Kit.Helpers.Routes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Constraints;
using Microsoft.Extensions.Hosting;

namespace Kit.Tests;

/// <summary>
/// One action per result type, each in a plain and a Task form, so that every helper family has a
/// target. Route reports what the routing layer handed to the action.
/// </summary>
public class RoutesController : Controller
{
    public string Plain(int id) => "plain " + id;
    public Task<string> PlainLater() => Task.FromResult("plain async");
    public JsonResult Data(int id, string name) => Json(new { id, name });
    public Task<JsonResult> DataLater() => Task.FromResult(Json(new { async = true }));
    public EmptyResult Nothing() => new EmptyResult();
    public Task<EmptyResult> NothingLater() => Task.FromResult(new EmptyResult());
    public ContentResult Text(string name) => Content("hello " + name);
    public Task<ContentResult> TextLater(string name) => Task.FromResult(Content("hello async " + name));
    /// <summary>
    /// Page sets ViewBag.Id, which the Page view renders: GET /page/4 is expected to give
    /// "&lt;p&gt;page 4&lt;/p&gt;". PageLater names the view, so both actions render the same Page
    /// view.
    /// </summary>
    public ViewResult Page(int id) { ViewBag.Id = id; return View(); }
    public Task<ViewResult> PageLater() { ViewBag.Id = "async"; return Task.FromResult(View("Page")); }
    public PartialViewResult Part() => PartialView();
    public Task<PartialViewResult> PartLater() => Task.FromResult(PartialView("Part"));
    public IActionResult Act(int a, int b) => Ok(a + b);
    public Task<IActionResult> ActLater() => Task.FromResult<IActionResult>(Ok("act async"));
    /// <summary>
    /// Joins four values with '|': the base route's template or "none", the read-only flag, the
    /// "area" data token or "-", and the "id" route value or "-". For example, GET /with/8 gives
    /// "with/{id?}|False|all|8".
    /// </summary>
    public ContentResult Route() => Content(string.Join("|",
        ControllerContext.GetBaseRoute() is Route route ? route.RouteTemplate : "none",
        RouteData.GetForbidForReadonly(),
        RouteData.DataTokens["area"] ?? "-",
        RouteData.Values["id"] ?? "-"));
}

/// <summary>
/// Derives from ControllerBase and has no view support, so it is registered with AddControllerBase
/// and uses only the families that need no views.
/// </summary>
public class PlainApiController : ControllerBase
{
    public string Echo(string value) => "echo " + value;
    public JsonResult Data() => new JsonResult(new { api = true });
    public EmptyResult Nothing() => new EmptyResult();
    public ContentResult Text() => new ContentResult { Content = "api text" };
    public IActionResult Act() => new OkObjectResult("api act");
}

/// <summary>
/// Tests in the same xUnit collection run one at a time, which keeps this class and
/// SecurityKeyTests from touching the shared static web state together.
/// </summary>
[Collection("static web state")]
public class RouteTests : IDisposable
{
    private readonly IHost _host;
    private readonly HttpClient _client;

    public RouteTests()
    {
        _host = TestWeb.Start(routes =>
        {
            // Each call registers one route. The type arguments are the action's parameter types,
            // matched to template segments in order; for GenericAction the result type comes
            // first. NeedHttpGet_All limits every route in this chain to GET, so POST /plain/7
            // finds no route.
            routes.AddController<RoutesController>()
                .GenericAction<string, int>("plain/{id}", c => c.Plain)
                .GenericActionAsync<string>("plain-async", c => c.PlainLater)
                .JsonAction<int, string>("data/{id}/{name}", c => c.Data)
                .JsonActionAsync("data-async", c => c.DataLater)
                .EmptyAction("nothing", c => c.Nothing)
                .EmptyActionAsync("nothing-async", c => c.NothingLater)
                .ContentAction<string>("text/{name}", c => c.Text)
                .ContentActionAsync<string>("text-async/{name}", c => c.TextLater)
                .ViewAction<int>("page/{id}", c => c.Page)
                .ViewActionAsync("page-async", c => c.PageLater)
                .PartialViewAction("part", c => c.Part)
                .PartialViewActionAsync("part-async", c => c.PartLater)
                .ActionAction<int, int>("act/{a}/{b}", c => c.Act)
                .ActionActionAsync("act-async", c => c.ActLater)
                .NeedHttpGet_All();
            // A modifier that follows a ContentAction applies only to that route.
            // WithDataTokens_All at the end sets area to "all" on every route in the chain, and
            // this wins over the "admin" token given to with/{id?}.
            routes.AddController<RoutesController>()
                .ContentAction("post-only", c => c.Route).NeedHttpPost()
                .ContentAction("put-only", c => c.Route).NeedHttpPut()
                .ContentAction("delete-only", c => c.Route).NeedHttpDelete()
                .ContentAction("with-body", c => c.Route).WithBody()
                .ContentAction("without-body", c => c.Route).WithBody(false)
                .ContentAction("with/{id?}", c => c.Route).WithDefaults(new { id = 5 }).WithConstraints(new { id = new IntRouteConstraint() }).WithDataTokens(new { area = "admin" })
                .ContentAction("readonly", c => c.Route).ForbidForReadonly()
                .ContentAction("delegate", c => c.Route).WithDelegate(r => r.ForbidForReadonly())
                .WithDataTokens_All(new { area = "all" });
            // NeedSecurityKey and WithDataTokens come after the last ContentAction/ActionAction,
            // so they mark only api/act. The catalogue test confirms that api/text carries no key
            // token.
            routes.AddControllerBase<PlainApiController>()
                .GenericAction<string, string>("api/echo/{value}", c => c.Echo)
                .JsonAction("api/data", c => c.Data)
                .EmptyAction("api/nothing", c => c.Nothing)
                .ContentAction("api/text", c => c.Text)
                .ActionAction("api/act", c => c.Act)
                .NeedHttpGet_All()
                .NeedSecurityKey("api-key").WithDataTokens(new { marker = "last" });
        });
        _client = _host.Client();
    }

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// Returns the status and the trimmed body, so comparisons ignore whitespace around the markup
    /// that the views render.
    /// </summary>
    private async Task<(HttpStatusCode, string)> Send(HttpMethod method, string url, HttpContent? content = null)
    {
        var response = await _client.SendAsync(new HttpRequestMessage(method, url) { Content = content });
        return (response.StatusCode, (await response.Content.ReadAsStringAsync()).Trim());
    }

    private Task<(HttpStatusCode, string)> Get(string url) => Send(HttpMethod.Get, url);

    [Fact]
    public async Task EveryActionFamilyIsRegisteredAndReached()
    {
        Assert.Equal((HttpStatusCode.OK, "plain 7"), await Get("/plain/7"));
        Assert.Equal((HttpStatusCode.OK, "plain async"), await Get("/plain-async"));
        Assert.Equal((HttpStatusCode.OK, "{\"id\":3,\"name\":\"x\"}"), await Get("/data/3/x"));
        Assert.Equal((HttpStatusCode.OK, "{\"async\":true}"), await Get("/data-async"));
        Assert.Equal((HttpStatusCode.OK, ""), await Get("/nothing"));
        Assert.Equal((HttpStatusCode.OK, ""), await Get("/nothing-async"));
        Assert.Equal((HttpStatusCode.OK, "hello ann"), await Get("/text/ann"));
        Assert.Equal((HttpStatusCode.OK, "hello async bob"), await Get("/text-async/bob"));
        Assert.Equal((HttpStatusCode.OK, "<p>page 4</p>"), await Get("/page/4"));
        Assert.Equal((HttpStatusCode.OK, "<p>page async</p>"), await Get("/page-async"));
        Assert.Equal((HttpStatusCode.OK, "<span>part</span>"), await Get("/part"));
        Assert.Equal((HttpStatusCode.OK, "<span>part</span>"), await Get("/part-async"));
        Assert.Equal((HttpStatusCode.OK, "5"), await Get("/act/2/3"));
        Assert.Equal((HttpStatusCode.OK, "act async"), await Get("/act-async"));

        Assert.Equal((HttpStatusCode.OK, "echo hi"), await Get("/api/echo/hi"));
        Assert.Equal((HttpStatusCode.OK, "{\"api\":true}"), await Get("/api/data"));
        Assert.Equal((HttpStatusCode.OK, ""), await Get("/api/nothing"));
        Assert.Equal((HttpStatusCode.OK, "api text"), await Get("/api/text"));
        Assert.Equal((HttpStatusCode.OK, "api act"), await Get("/api/act"));
    }

    [Fact]
    public async Task HttpMethodAndBodyRulesRefuseOtherRequests()
    {
        // A request with the wrong method gets 404 rather than 405, because the method rule keeps
        // the route from matching.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Post, "/plain/7")).Item1);
        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/post-only")).Item1);
        Assert.Equal(HttpStatusCode.NotFound, (await Get("/post-only")).Item1);
        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Put, "/put-only")).Item1);
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Post, "/put-only")).Item1);
        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/delete-only")).Item1);
        Assert.Equal(HttpStatusCode.NotFound, (await Get("/delete-only")).Item1);

        // A lambda, so each request gets its own content instance.
        var body = () => new StringContent("{}", Encoding.UTF8, "application/json");
        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/with-body", body())).Item1);
        // A WithBody route matches only when the request has a body. With WithBody(false), the
        // route matches only when it does not.
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Post, "/with-body")).Item1);
        Assert.Equal(HttpStatusCode.OK, (await Get("/without-body")).Item1);
        Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Post, "/without-body", body())).Item1);
    }

    [Fact]
    public async Task DefaultsConstraintsTokensAndReadonlyReachTheAction()
    {
        // Without an id segment, the default 5 is used. The area is "all" because
        // WithDataTokens_All overrides the route's own "admin" token.
        Assert.Equal((HttpStatusCode.OK, "with/{id?}|False|all|5"), await Get("/with"));
        Assert.Equal((HttpStatusCode.OK, "with/{id?}|False|all|8"), await Get("/with/8"));
        // "abc" fails the IntRouteConstraint, so no route matches.
        Assert.Equal(HttpStatusCode.NotFound, (await Get("/with/abc")).Item1);
        Assert.Equal((HttpStatusCode.OK, "readonly|True|all|-"), await Get("/readonly"));
        // WithDelegate passes the route to the callback, and calling ForbidForReadonly there has
        // the same effect as calling it in the chain.
        Assert.Equal((HttpStatusCode.OK, "delegate|True|all|-"), await Get("/delegate"));
    }

    [Fact]
    public void ControllerMethodsCatalogueDescribesEachRoute()
    {
        var methods = RouteHelper_Extensions.ControllerMethods;
        var data = methods.Last(m => m.RouteTemplate == "data/{id}/{name}");
        // The entry name starts with the controller name without its "Controller" suffix, followed
        // by the method name.
        Assert.StartsWith("Routes_Data_", data.Name);
        Assert.Equal(("Routes", "GET", nameof(RoutesController.Data)), (data.Controller, data.Method, data.MethodInfo.Name));

        Assert.Equal("POST", methods.Last(m => m.RouteTemplate == "post-only").Method);
        Assert.Equal("DELETE", methods.Last(m => m.RouteTemplate == "delete-only").Method);
        Assert.Equal("all", methods.Last(m => m.RouteTemplate == "with/{id?}").RouteDataTokens["area"]);

        var api = methods.Last(m => m.RouteTemplate == "api/act");
        // NeedSecurityKey stores the key name as the data token "APP_SecurityKeyName", next to the
        // tokens set with WithDataTokens.
        Assert.Equal(("PlainApi", "api-key", "last"), (api.Controller, api.RouteDataTokens["APP_SecurityKeyName"], api.RouteDataTokens["marker"]));
        Assert.False(methods.Last(m => m.RouteTemplate == "api/text").RouteDataTokens.ContainsKey("APP_SecurityKeyName"));
        // A ControllerMethod built from an empty RouteFluent reports an empty token dictionary
        // rather than null.
        Assert.Empty(new ControllerMethod("none", null!, new RouteFluent()).RouteDataTokens);
    }
}
