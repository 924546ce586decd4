/*
 * Starts an in-memory MVC host whose web root is a temporary folder seeded with a few css, js and
 * txt files. Each test requests the tags view with query flags and checks the rendered lines.
 * TagsController passes the flags into the view model and ViewBag. Render splits the response into
 * trimmed, non-empty lines so each test can match single lines of markup. The collection attribute
 * keeps these tests from running in parallel with other classes in the same collection.
 */
using Kit.Helpers;
using Kit.Helpers.Routes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;

namespace Kit.Tests;

public class TagsController : Controller
{
    /// <summary>
    /// Binds the three query flags. downgrade drives both the Bootstrap and the icon downgrade
    /// flag, so a request cannot set them apart. version reaches the view only through ViewBag.
    /// </summary>
    public ViewResult Index(bool loadBootstrap, bool downgrade, bool version)
    {
        ViewBag.Version = version;
        return View(new BaseViewModel { NeedLoadBootstrap = loadBootstrap, NeedDowngradeBootstrap = downgrade, NeedDowngradeFaIcons = downgrade });
    }
}

[Collection("static web state")]
public class TagHelperTests : IDisposable
{
    private readonly TempFolder _folder = new();
    private readonly IHost _host;
    private readonly HttpClient _client;

    public TagHelperTests()
    {
        // Each file's content is its own relative path. Each subfolder is created first because
        // WriteAllText does not create directories. js/lib gives a nested file, while js/skip.js
        // and js/readme.txt are expected to stay out of the collected list.
        foreach (var file in new[] { "css/site.css", "js/app.js", "js/lib/util.js", "js/skip.js", "js/readme.txt" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_folder.File(file))!);
            File.WriteAllText(_folder.File(file), file);
        }
        // Maps the route "tags" to Index with three bool parameters and points the web root at the
        // temp folder, so the view sees these files.
        _host = TestWeb.Start(routes => routes.AddController<TagsController>().ViewAction<bool, bool, bool>("tags", c => c.Index), webRoot: _folder.Path);
        _client = _host.Client();
    }

    /// <summary>
    /// Stops the host before deleting the folder it uses as web root.
    /// </summary>
    public void Dispose()
    {
        _host.Dispose();
        _folder.Dispose();
    }

    /// <summary>
    /// Trimming entries and dropping empty ones removes indentation and blank lines, so assertions
    /// compare whole tags whatever the view's layout.
    /// </summary>
    private async Task<string[]> Render(string query) =>
        (await _client.GetStringAsync("/tags?" + query)).Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public async Task FilesAreCollectedByTypeGlobAndPriority()
    {
        var lines = await Render("version=false");
        Assert.Equal(new[]
        {
            "<i>http://localhost/css/site.css|Stylesheet|0</i>",
            "<i>http://localhost/js/app.js|Script|1</i>",
            "<i>http://localhost/js/lib/util.js|Script|1</i>",
        }, lines.Where(l => l.StartsWith("<i>")));
        Assert.DoesNotContain(lines, l => l.StartsWith("<file"));
    }

    [Fact]
    public async Task VersionsAreAppendedBeforeTheDomain()
    {
        // Only the script URLs gain a ?v= token of word characters or hyphens before the |type
        // part; the stylesheet line stays unchanged.
        var urls = (await Render("version=true")).Where(l => l.StartsWith("<i>")).ToList();
        Assert.Equal("<i>http://localhost/css/site.css|Stylesheet|0</i>", urls[0]);
        Assert.Matches(@"^<i>http://localhost/js/app\.js\?v=[\w-]+\|Script\|1</i>$", urls[1]);
        Assert.Matches(@"^<i>http://localhost/js/lib/util\.js\?v=[\w-]+\|Script\|1</i>$", urls[2]);
    }

    [Fact]
    public async Task LinkAndScriptGetTheRootUrlPrepended()
    {
        var lines = await Render("");
        Assert.Contains("<link rel=\"stylesheet\" href=\"http://localhost/css/site.css\" />", lines);
        Assert.Contains("<link rel=\"icon\" href=\"/favicon.ico\" />", lines);
        Assert.Contains("<script src=\"http://localhost/js/app.js\"></script>", lines);
    }

    [Fact]
    public async Task BootstrapMarkupIsRewrittenByTheViewModelFlags()
    {
        // downgrade alone turns ms/pe spacing and fa-solid back into ml/pr and fa. Without
        // downgrade the classes stay as written. Adding loadBootstrap keeps the classes unchanged
        // even with downgrade set, and rewrites data-toggle to data-bs-toggle.
        Assert.Contains("<div class=\"ml-auto pr-3 fa btn\" data-toggle=\"modal\" id=\"d\"></div>", await Render("downgrade=true"));
        Assert.Contains("<div class=\"ms-auto pe-3 fa-solid btn\" data-toggle=\"modal\" id=\"d\"></div>", await Render("downgrade=false"));
        Assert.Contains("<div class=\"ms-auto pe-3 fa-solid btn\" data-bs-toggle=\"modal\" id=\"d\"></div>", await Render("downgrade=true&loadBootstrap=true"));
    }
}
