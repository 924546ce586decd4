/*
 * Starts a test web host that routes paths to HelpersController actions and checks the HTTP
 * helpers through real requests, from URL building, cookies and session to downloads, error
 * replies and validation classes. Each test instance writes a CSS file and a report file into a
 * temporary folder used as web root. It then starts the host with path base, session and static
 * file middleware, and afterwards disposes the host and folder and resets static state. The class
 * sits in the collection that runs tests touching static web state one at a time.
 */
using System.Net;
using System.Text;
using Kit.Helpers;
using Kit.Helpers.Config;
using Kit.Helpers.Extension.Entities;
using Kit.Helpers.Routes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Kit.Tests;

/// <summary>
/// Model for session round trips, JSON body reading and the validation form; Inner gives a nested
/// field path such as Inner.Note.
/// </summary>
public class FormModel
{
    public string Name { get; set; } = "";
    public int Age { get; set; }
    public string Note { get; set; } = "";
    public FormModel? Inner { get; set; }
}

public class HelpersController : Controller
{
    /// <summary>
    /// Static so the controller, created per request, can find the file the test constructor writes
    /// before the host starts.
    /// </summary>
    public static string TempFile = "";

    /// <summary>
    /// Host URL and root URL joined by a bar; the test expects both to follow X-Forwarded-Proto and
    /// only the root URL to include the path base.
    /// </summary>
    public ContentResult Host() => Content(HttpContextCore.Current.GetHostUrl() + "|" + HttpContextCore.Current.GetRootUrl());
    /// <summary>
    /// Reads cookie k from the current context and a missing cookie through the explicit context;
    /// the missing one comes back empty.
    /// </summary>
    public ContentResult Cookie() => Content(CookieHelper.GetValue("k") + "|" + CookieHelper.GetValue(HttpContext, "missing"));
    /// <summary>
    /// Sets one cookie without expiry and removes another; the removed one is expected back as an
    /// empty value with an expiry at the Unix epoch.
    /// </summary>
    public EmptyResult SetCookie() { CookieHelper.SetValue("k", "v"); CookieHelper.RemoveCookie("old"); return new EmptyResult(); }
    public ContentResult Session()
    {
        // Stores an object and reads it back, then reads a missing int, expected as 0, and the
        // stored object through the default-returning call.
        HttpContext.Session.SetValue("model", new FormModel { Name = "n", Age = 3 });
        var back = HttpContext.Session.GetValue<FormModel>("model");
        return Content($"{back.Name}|{back.Age}|{HttpContext.Session.GetValueOrDefault<int>("missing")}|{HttpContext.Session.GetValueOrDefault<FormModel>("model")?.Name}");
    }
    /// <summary>
    /// Joins token, cabinet id, value v and the iframe event name, or a dash when that name is
    /// absent, so each lookup order shows in one string.
    /// </summary>
    public ContentResult Lookup() => Content($"{Request.GetUserToken()}|{Request.GetCabinetId()}|{Request.GetValue("v")}|{Request.TryGetEventNameIFrame() ?? "-"}");
    public ContentResult ReadJson() => Content(Request.TryReadJsonModel<FormModel>().Name);
    /// <summary>
    /// The test expects octet-stream content and an attachment named report.txt.
    /// </summary>
    public EmptyResult FileDownload() { Response.WriteStream(TempFile, "report.txt"); return new EmptyResult(); }
    /// <summary>
    /// Non-ASCII file name with a space; the test reads it from the filename* parameter.
    /// </summary>
    public EmptyResult NamedDownload() { Response.WriteStream(TempFile, "отчёт 2024.csv"); return new EmptyResult(); }
    public EmptyResult StreamDownload() { Response.WriteStream(new MemoryStream(Encoding.UTF8.GetBytes("stream body")), "data.bin", "text/plain"); return new EmptyResult(); }
    public EmptyResult Status() { Response.WriteStatus(HttpStatusCode.Conflict, "conflict"); return new EmptyResult(); }
    /// <summary>
    /// The test expects the attribute to turn the exception into a 500 response whose body is the
    /// exception message.
    /// </summary>
    [WebException]
    public ContentResult Broken() => throw new InvalidOperationException("broken action");
    /// <summary>
    /// Reports whether the request needs a JSON result; the test expects true here and False from
    /// the same call under a content route.
    /// </summary>
    public JsonResult JsonKind() => Json(HttpContext.NeedResponseJsonResult());
    [HttpPost]
    public JsonResult JsonKind(int id) => Json(id);
    public ContentResult TextKind() => Content(HttpContext.NeedResponseJsonResult().ToString());
    public JsonResult Success() => this.JsonSuccess(7);
    public JsonResult Failure() => this.JsonError("bad", "trace", "/login");
    /// <summary>
    /// Compares the contexts stored in the filled layout model with the controller's own.
    /// </summary>
    public ContentResult Layout() { var model = this.FillLayoutModel(new LayoutModel()); return Content($"{model.HttpContext == HttpContext}|{model.ControllerContext == ControllerContext}"); }
    /// <summary>
    /// Builds one link from names and one from a method group; the test expects the iframe event
    /// name or the delegate's user token appended to each.
    /// </summary>
    public ContentResult Links() => Content(Url.ActionWithExtraData("Status", "Helpers") + "|" + Url.ActionWithExtraData<HelpersController>(c => c.Success));
    public ViewResult Form()
    {
        // Gives Name and the nested Inner.Note errors and marks Age valid with an attempted value,
        // so the view has invalid, valid and untouched fields.
        ModelState.AddModelError(nameof(FormModel.Name), "required");
        ModelState.AddModelError("Inner.Note", "required");
        ModelState.SetModelValue(nameof(FormModel.Age), "3", "3");
        ModelState.MarkFieldValid(nameof(FormModel.Age));
        return View(new FormModel());
    }
}

[Collection("static web state")]
public class HttpHelperTests : IDisposable
{
    /// <summary>
    /// Created per test instance, so each test gets its own web root and report file.
    /// </summary>
    private readonly TempFolder _folder = new();
    private readonly IHost _host;
    private readonly HttpClient _client;

    public HttpHelperTests()
    {
        File.WriteAllText(_folder.File("site.css"), "body{}");
        HelpersController.TempFile = _folder.File("report.txt");
        File.WriteAllText(HelpersController.TempFile, "file body");
        // Each route name maps to one action, registered with the kind of result that action
        // returns.
        _host = TestWeb.Start(routes => routes.AddController<HelpersController>()
                .ContentAction("host", c => c.Host)
                .ContentAction("cookie", c => c.Cookie)
                .EmptyAction("set-cookie", c => c.SetCookie)
                .ContentAction("session", c => c.Session)
                .ContentAction("lookup", c => c.Lookup)
                .ContentAction("read-json", c => c.ReadJson)
                .EmptyAction("file", c => c.FileDownload)
                .EmptyAction("stream", c => c.StreamDownload)
                .EmptyAction("named", c => c.NamedDownload)
                .EmptyAction("status", c => c.Status)
                .ContentAction("broken", c => c.Broken)
                .JsonAction("json-kind", c => c.JsonKind)
                .ContentAction("text-kind", c => c.TextKind)
                .JsonAction("success", c => c.Success)
                .JsonAction("failure", c => c.Failure)
                .ContentAction("links", c => c.Links)
                .ContentAction("layout", c => c.Layout)
                .ViewAction("form", c => c.Form),
            services => services.AddDistributedMemoryCache().AddSession(),
            app =>
            {
                // Lets HttpContextCore.Current find the request context; Dispose switches it back
                // to non-web mode.
                HttpContextCore.Configure(app.ApplicationServices);
                // Requests under /base have the prefix moved into PathBase, so /base/host and
                // /host reach the same action.
                app.UsePathBase("/base");
                app.UseSession();
                // Serves site.css from the web root; the test expects public caching with max-age
                // 3600, one hour.
                app.UseCustomStaticFiles(null!);
            },
            webRoot: _folder.Path);
        _client = _host.Client();
    }

    public void Dispose()
    {
        // Clears the token delegate set by JsonRepliesAndLinks so later tests build links without
        // a token.
        Kit.Helpers.UrlHelperExtensions.FuncGetUserToken = null!;
        HttpContextCore.ConfigureNotWebApp();
        _host.Dispose();
        _folder.Dispose();
    }

    /// <summary>
    /// Lets a test add headers or content and pick the method before sending; GET by default.
    /// </summary>
    private async Task<HttpResponseMessage> Send(string url, Action<HttpRequestMessage>? prepare = null, HttpMethod? method = null)
    {
        var request = new HttpRequestMessage(method ?? HttpMethod.Get, url);
        prepare?.Invoke(request);
        return await _client.SendAsync(request);
    }

    private async Task<string> Text(string url, Action<HttpRequestMessage>? prepare = null, HttpMethod? method = null) =>
        await (await Send(url, prepare, method)).Content.ReadAsStringAsync();

    [Fact]
    public async Task HostAndRootUrlsFollowForwardedProtoAndPathBase()
    {
        Assert.Equal("http://localhost|http://localhost", await Text("/host"));
        // X-Forwarded-Proto switches the scheme to https, and the /base prefix shows only in the
        // root URL.
        Assert.Equal("https://localhost|https://localhost/base", await Text("/base/host", r => r.Headers.Add("X-Forwarded-Proto", "https")));
    }

    [Fact]
    public async Task CookiesAndSessionValues()
    {
        // The k cookie sent by the client comes back; the missing cookie gives an empty string.
        Assert.Equal("v1|", await Text("/cookie", r => r.Headers.Add("Cookie", "k=v1")));
        // A cookie without an expiry is also written on a server whose local time is behind UTC.
        var zone = Environment.GetEnvironmentVariable("TZ");
        // Puts the process time zone behind UTC for one request; ClearCachedData makes
        // TimeZoneInfo see the change, and the finally block restores both even if the request
        // fails.
        Environment.SetEnvironmentVariable("TZ", "America/New_York");
        TimeZoneInfo.ClearCachedData();
        HttpResponseMessage set;
        try { set = await Send("/set-cookie"); }
        finally { Environment.SetEnvironmentVariable("TZ", zone); TimeZoneInfo.ClearCachedData(); }
        var cookies = set.Headers.GetValues("Set-Cookie").ToList();
        Assert.Contains(cookies, c => c.StartsWith("k=v;"));
        Assert.Contains(cookies, c => c.StartsWith("old=;") && c.Contains("expires=Thu, 01 Jan 1970"));

        // Expected: stored name and age, 0 for the missing int, then the stored name again.
        Assert.Equal("n|3|0|n", await Text("/session"));
    }

    [Fact]
    public async Task RequestValuesAreLookedUpInOrder()
    {
        // With every source present, query values win over the header and the cookies.
        Assert.Equal("q|1|fromquery|ev", await Text("/lookup?userToken=q&cabinetId=1&v=fromquery&eventNameIframe=ev", r =>
        {
            r.Headers.Add("RiskProf_UserToken", "h");
            r.Headers.Add("Cookie", "RiskProf_UserToken=c; RiskProf_CabinetId=9");
        }));
        // Without query values the header wins over cookies; with no v and no event name the last
        // parts are empty and a dash.
        Assert.Equal("h|2||-", await Text("/lookup", r => { r.Headers.Add("RiskProf_UserToken", "h"); r.Headers.Add("RiskProf_CabinetId", "2"); }));
        // For a POST form, form values win over both the query string and the cookie.
        Assert.Equal("f|3|fromform|-", await Text("/lookup?v=fromquery", r =>
        {
            r.Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["userToken"] = "f", ["cabinetId"] = "3", ["v"] = "fromform" });
            r.Headers.Add("Cookie", "RiskProf_UserToken=c");
        }, HttpMethod.Post));
        // A blank event name counts as absent, and cookies supply the token and cabinet id when
        // nothing else does.
        Assert.Equal("c|9||-", await Text("/lookup?eventNameIframe=%20", r => r.Headers.Add("Cookie", "RiskProf_UserToken=c; RiskProf_CabinetId=9")));
        // A cabinet id that isn't a number gives 0, and no token anywhere gives an empty string.
        Assert.Equal("|0||-", await Text("/lookup?cabinetId=x"));

        Assert.Equal("json name", await Text("/read-json", r => r.Content = new StringContent("{\"name\":\"json name\"}", Encoding.UTF8, "application/json"), HttpMethod.Post));
        // A bad JSON body reaches the test client as an InvalidOperationException wrapping a
        // JsonException.
        var bad = await Assert.ThrowsAsync<InvalidOperationException>(() => Send("/read-json", r => r.Content = new StringContent("{bad"), HttpMethod.Post));
        Assert.IsAssignableFrom<System.Text.Json.JsonException>(bad.InnerException);
    }

    [Fact]
    public async Task FilesStreamsStatusesAndExceptionsAreWritten()
    {
        var file = await Send("/file");
        Assert.Equal("file body", await file.Content.ReadAsStringAsync());
        Assert.Equal("application/octet-stream", file.Content.Headers.ContentType!.MediaType);
        Assert.Equal(("attachment", "report.txt"), (file.Content.Headers.ContentDisposition!.DispositionType, file.Content.Headers.ContentDisposition.FileName));

        var stream = await Send("/stream");
        Assert.Equal("stream body", await stream.Content.ReadAsStringAsync());
        // The given content type replaces the default octet-stream.
        Assert.Equal(("text/plain", "data.bin"), (stream.Content.Headers.ContentType!.MediaType, stream.Content.Headers.ContentDisposition!.FileName));

        var status = await Send("/status");
        Assert.Equal((HttpStatusCode.Conflict, "conflict"), (status.StatusCode, await status.Content.ReadAsStringAsync()));

        var broken = await Send("/broken");
        Assert.Equal((HttpStatusCode.InternalServerError, "broken action"), (broken.StatusCode, await broken.Content.ReadAsStringAsync()));

        var css = await Send("/site.css");
        Assert.Equal(("body{}", "public, max-age=3600"), (await css.Content.ReadAsStringAsync(), css.Headers.CacheControl!.ToString()));
    }

    [Fact]
    public async Task ADownloadKeepsANonAsciiFileName()
    {
        var named = await Send("/named");
        // Only FileNameStar is checked, the encoded parameter that carries non-ASCII names.
        Assert.Equal((HttpStatusCode.OK, "отчёт 2024.csv"), (named.StatusCode, named.Content.Headers.ContentDisposition!.FileNameStar));
    }

    [Fact]
    public void DisabledSelectListItemsAreDisabledAndNotSelected()
    {
        // The third selector marks items disabled; a disabled item is expected to stay unselected
        // even when matched.
        var list = new[] { (Id: 1, Name: "one"), (Id: 2, Name: "two") }.ToSelectList(x => x.Id, x => x.Name, x => x.Id == 2);
        Assert.Equal(new[] { (false, false), (true, false) }, list.Select(x => (x.Disabled, x.Selected)));
    }

    [Fact]
    public async Task JsonRepliesAndLinks()
    {
        // json-kind is registered as a JSON action and text-kind as a content action; the same
        // call gives true as JSON and False as bool text.
        Assert.Equal("true", await Text("/json-kind"));
        Assert.Equal("False", await Text("/text-kind"));
        Assert.Equal("{\"successMessage\":7}", await Text("/success"));
        // The error reply carries message, trace and redirect URL in that order.
        Assert.Equal("{\"errorMessage\":\"bad\",\"errorStackTrace\":\"trace\",\"redirectUrl\":\"/login\"}", await Text("/failure"));

        Assert.Equal("True|True", await Text("/layout"));
        // /links has no path base; the current request's eventNameIframe is carried into each
        // link.
        Assert.Equal("/status?eventNameIframe=ev|/success?eventNameIframe=ev", await Text("/links?eventNameIframe=ev"));
        Kit.Helpers.UrlHelperExtensions.FuncGetUserToken = () => "tok";
        // Once a token delegate is set, the token replaces the event name in the links.
        Assert.Equal("/status?userToken=tok|/success?userToken=tok", await Text("/links"));
    }

    [Fact]
    public async Task ValidationClassForFollowsModelState()
    {
        // One class per input in the view's order: is-invalid for fields with errors, ok for the
        // field marked valid, empty for a field with no state.
        Assert.Equal("<input class=\"is-invalid\" /><input class=\"ok\" /><input class=\"\" /><input class=\"is-invalid\" />", (await Text("/form")).Trim());
    }

    [Fact]
    public void QueryParamsSelectListsAndTraceLogging()
    {
        // The last argument decides whether an existing parameter is replaced; false keeps the old
        // value.
        Assert.Equal("/w/list?x=1&userToken=t", "/w/list?x=1&userToken=old".SetQueryParam("userToken", "t", true));
        Assert.Equal("/w/list?x=1&userToken=old", "/w/list?x=1&userToken=old".SetQueryParam("userToken", "t", false));
        // Values are form-encoded, so a space becomes +.
        Assert.Equal("/w/list?a=b+c", "/w/list".SetQueryParam("a", "b c", false));
        // A fragment stays at the end, after the added parameter.
        Assert.Equal("/w/list?x=1&userToken=t#part", "/w/list?x=1#part".SetQueryParam("userToken", "t", true));
        Assert.Null(((string)null!).TryAddExtraData());

        var items = new[] { (Id: 1, Name: "one"), (Id: 2, Name: "two") };
        // Selected value 2 marks only the second item; a collection of values can mark several.
        var list = items.ToSelectList(x => x.Id, x => x.Name, 2).ToList();
        Assert.Equal(new[] { ("1", "one", false), ("2", "two", true) }, list.Select(x => (x.Value, x.Text, x.Selected)));
        Assert.Equal(new[] { true, true }, items.ToSelectList(x => x.Id, x => x.Name, new[] { 1, 2 }).Select(x => x.Selected));
        Assert.Throws<ArgumentNullException>(() => items.ToSelectList((Func<(int, string), object>)null!, x => x.Item2));
        // Items go to the front by default and to the end with insertFirst: false, giving 0, 1, 2,
        // 9.
        var withPlaceholder = list.AddSelectListItem("choose", 0).AddSelectListItem("last", "9", insertFirst: false).ToList();
        Assert.Equal(new[] { "0", "1", "2", "9" }, withPlaceholder.Select(x => x.Value));

        var logger = new CapturingLogger();
        // Each parameter is written as indented JSON with non-ASCII text unescaped, and a null as
        // <NULL>, all in one message after the title.
        logger.LogParamsTrace("Save", new[] { new KeyValuePair<string, object>("model", new { Name = "Имя" }), new KeyValuePair<string, object>("none", null!) });
        Assert.Equal("Save" + Environment.NewLine + "param \"model\": {" + Environment.NewLine + "  \"Name\": \"Имя\"" + Environment.NewLine + "}" + Environment.NewLine + "param \"none\": <NULL>", logger.Messages.Single());
    }

    /// <summary>
    /// Keeps formatted messages so the trace text can be compared exactly.
    /// </summary>
    private class CapturingLogger : ILogger
    {
        public List<string> Messages { get; } = new();
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) => Messages.Add(formatter(state, exception));
    }
}
