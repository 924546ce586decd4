/*
 * Configures static file serving. A builder collects content module names and a response hook, and
 * UseCustomStaticFiles runs the caller's options on it before Apply adds the middleware. Apply
 * combines the web root with a wwwroot folder under the application base directory when any module
 * was added. It replaces the environment's WebRootFileProvider with the combined provider and
 * serves files from it at the site root.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;

namespace Kit.Helpers.Config;

public class StaticFileConfigBuilder<TIApplicationBuilder>
    where TIApplicationBuilder : IApplicationBuilder
{
    private readonly List<string> _contentModules = null;
    private Action<StaticFileResponseContext> _onPrepareResponse = null;

    internal StaticFileConfigBuilder()
    {
        _contentModules = new List<string>();
        _onPrepareResponse = (ctx) =>
        {
            // Default hook: browsers and proxies may cache each file for 3600 seconds.
            ctx.Context.Response.Headers.Append("Cache-Control", "public,max-age=3600");
        };
    }

    public StaticFileConfigBuilder<TIApplicationBuilder> WithContentModule(string moduleName)
    {
        _contentModules.Add(moduleName);
        return this;
    }

    public StaticFileConfigBuilder<TIApplicationBuilder> WithOnPrepareResponse(Action<StaticFileResponseContext> ctx)
    {
        // Replaces the default hook entirely, so no Cache-Control header is added unless the new
        // hook adds one.
        _onPrepareResponse = ctx;
        return this;
    }

    internal TIApplicationBuilder Apply(TIApplicationBuilder app)
    {
        IWebHostEnvironment hostingEnvironment = app.ApplicationServices.GetRequiredService<IWebHostEnvironment>();

        var list = new List<IFileProvider>() { hostingEnvironment.WebRootFileProvider };
        // Module names are only counted: any number of modules adds the same base-directory
        // wwwroot provider once.
        if (_contentModules.Count > 0)
        {
            string rootFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot");
            list.Add(new PhysicalFileProvider(rootFilePath));
        }

        // The web root provider is listed first, so its file wins when both providers have the
        // same path.
        var compositeFileProvider = new CompositeFileProvider(list);
        // Writing the provider back makes other consumers of the web root see the combined files
        // too.
        hostingEnvironment.WebRootFileProvider = compositeFileProvider;

        app.UseStaticFiles(new StaticFileOptions()
        {
            FileProvider = compositeFileProvider,
            RequestPath = new PathString(""),
            OnPrepareResponse = _onPrepareResponse
        });

        return app;
    }
}

public static class StaticFileConfigBuilderExt
{
    public static TIApplicationBuilder UseCustomStaticFiles<TIApplicationBuilder>(this TIApplicationBuilder app, Action<StaticFileConfigBuilder<TIApplicationBuilder>> options)
        where TIApplicationBuilder : IApplicationBuilder
    {
        var builder = new StaticFileConfigBuilder<TIApplicationBuilder>();
        // Null options keep the default settings.
        options?.Invoke(builder);

        builder.Apply(app);

        return app;
    }

}
