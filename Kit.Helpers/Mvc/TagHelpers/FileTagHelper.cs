/*
 * Registers script and stylesheet URLs from a self-closing `file` element into a shared
 * FileTagHelperContext, and renders nothing in the element's place. Process clears the output.
 * SelectUrls then gathers an exact path plus any glob matches, and the results are filtered by
 * MIME type against the requested Type. Each surviving URL goes through GetVersionedUrl, which can
 * append a version stamp and prefix the site root, before Context.AddFile records it. Only the
 * first URL carries the requested priority mode; the rest use Same. The glob builder and version
 * provider are created lazily from ViewContext, which Razor sets before Process runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Infrastructure;
using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;
using System.Text.Encodings.Web;

namespace Kit.Helpers.Mvc.TagHelpers
{
    /// <summary>
    /// Conditions inside one HtmlTargetElement must all hold, while separate attributes are
    /// alternatives. So the element is handled when asp-path-exact starts with "~/", or when type
    /// is present, or when asp-context is present.
    /// </summary>
    [HtmlTargetElement("file", Attributes = "[" + PathExactAttributeName + "^='~/']", TagStructure = TagStructure.WithoutEndTag)]
    [HtmlTargetElement("file", Attributes = TypeAttributeName, TagStructure = TagStructure.WithoutEndTag)]
    [HtmlTargetElement("file", Attributes = ContextAttributeName, TagStructure = TagStructure.WithoutEndTag)]
    public class FileTagHelper : UrlResolutionTagHelper
    {
        const string TagName = "file";
        const string TypeAttributeName = "type";
        const string PriorityModeAttributeName = "priority-mode";
        const string ContextAttributeName = "asp-context";
        const string PathExactAttributeName = "asp-path-exact";
        const string PathIncludeAttributeName = "asp-path-include";
        const string PathExcludeAttributeName = "asp-path-exclude";
        /// <summary>
        /// Applied only to the first URL that passes the filter; every later URL is added with
        /// Same.
        /// </summary>
        [HtmlAttributeName(PriorityModeAttributeName)]
        public FileTagHelperContext.PriorityChangeMode PriorityChangeMode { get; set; } = FileTagHelperContext.PriorityChangeMode.Same;
        public FileTagHelper(IWebHostEnvironment hostingEnvironment, TagHelperMemoryCacheProvider cacheProvider, IFileVersionProvider fileVersionProvider, HtmlEncoder htmlEncoder, JavaScriptEncoder javaScriptEncoder, IUrlHelperFactory urlHelperFactory) : base(urlHelperFactory, htmlEncoder)
        {
            HostingEnvironment = hostingEnvironment;
            Cache = cacheProvider.Cache;
            FileVersionProvider = fileVersionProvider;
        }
        /// <summary>
        /// A lower Order runs earlier, so at -1000 this helper runs ahead of helpers with the
        /// default order of 0.
        /// </summary>
        public override int Order => -1000;

        [HtmlAttributeName(ContextAttributeName)]
        public FileTagHelperContext Context { get; set; }

        [HtmlAttributeName(PathExactAttributeName)]
        public string? Path { get; set; }
        [HtmlAttributeName(TypeAttributeName)]
        public FileTagHelperContext.LoadEntityType Type { get; set; }
        [HtmlAttributeName(PathIncludeAttributeName)]
        public string? PathInclude { get; set; }
        [HtmlAttributeName(PathExcludeAttributeName)]
        public string? PathExclude { get; set; }
        protected internal IWebHostEnvironment HostingEnvironment { get; }

        protected internal IMemoryCache Cache { get; }

        /// <summary>
        /// Settable so a builder can be supplied from outside; otherwise EnsureGlobbingUrlBuilder
        /// creates one on first glob use.
        /// </summary>
        protected internal GlobbingUrlBuilder GlobbingUrlBuilder { get; set; }

        /// <summary>
        /// Normally supplied by the constructor; EnsureFileVersionProvider resolves it from request
        /// services only if it is null.
        /// </summary>
        internal IFileVersionProvider FileVersionProvider { get; private set; }
        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (output == null)
                throw new ArgumentNullException(nameof(output));

            // Clearing the post-element, nulling TagName and emptying the content together make
            // the `file` tag emit no markup at all.
            output.PostElement.Clear();
            output.TagName = null;
            output.Content.SetContent(string.Empty);
            // Without a context there is nowhere to record the files, so nothing more is done.
            if (Context == null) return;
            var urls = SelectUrls();
            // Blank entries are dropped. A URL is kept only when its GetMimeType result equals
            // that of ".css" (for Stylesheet) or ".js" (for Script), and any other Type drops
            // every URL. For example, with Type Stylesheet, "~/css/site.css" is kept and
            // "~/js/app.js" is dropped.
            urls = urls.Where(url =>
            {
                if (string.IsNullOrWhiteSpace(url)) return false;
                var mimeType = url.GetMimeType();
                switch (Type)
                {
                    case FileTagHelperContext.LoadEntityType.Stylesheet:
                        return mimeType == ".css".GetMimeType();
                    case FileTagHelperContext.LoadEntityType.Script:
                        return mimeType == ".js".GetMimeType();
                    default:
                        return false;
                }
            });
           
            // Where is lazy, so filtering actually runs during this enumeration, and the index
            // counts only URLs that passed the filter.
            urls.ForEach((url, index) => {
                var versionedUrl = GetVersionedUrl(url);
                var priorityChangeMode = FileTagHelperContext.PriorityChangeMode.Same;
                if (index == 0) { priorityChangeMode = this.PriorityChangeMode; }
                Context.AddFile(versionedUrl, Type, priorityChangeMode);
            });
        }
        private GlobbingUrlBuilder EnsureGlobbingUrlBuilder()
        {
            if (GlobbingUrlBuilder == null)
            {
                // Globs are resolved against the web root file provider, cached in the tag helper
                // memory cache, and prefixed with the request PathBase.
                GlobbingUrlBuilder = new GlobbingUrlBuilder(HostingEnvironment.WebRootFileProvider, Cache, ViewContext.HttpContext.Request.PathBase);
            }
            return GlobbingUrlBuilder;
        }

        /// <summary>
        /// Выбираем URLs на сервере.  
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> SelectUrls()
        {
            // The exact path comes first and glob matches follow in builder order; duplicates
            // between the two are not removed.
            var result = new List<string?>();
            if (Path is not null)
            {
                result.Add(Path);
            }

            // Globbing runs only when an include pattern is given; a null exclude pattern means
            // nothing is excluded.
            if (!string.IsNullOrWhiteSpace(PathInclude))
            {
                // Glob paths can't have a query string
                var pathUrls = EnsureGlobbingUrlBuilder()
                    .BuildUrlList(staticUrl: null, includePattern: PathInclude, excludePattern: PathExclude);
                if (!pathUrls.IsNullOrEmpty())
                {
                    result.AddRange(pathUrls);
                }
            }
            return result;
        }

        private IFileVersionProvider EnsureFileVersionProvider()
        {
            if (FileVersionProvider == null)
            {
                FileVersionProvider = ViewContext.HttpContext.RequestServices.GetRequiredService<IFileVersionProvider>();
            }

            return FileVersionProvider;
        }

        private string GetVersionedUrl(string url)
        {
            // The version stamp is added before the domain is prefixed, so the version provider
            // sees the path relative to the site.
            if (Context.NeedAppendVersion)
            {
                url = EnsureFileVersionProvider().AddFileVersionToPath(ViewContext.HttpContext.Request.PathBase, url);
            }
            // Prefixing needs both the flag and a non-null HttpContext. For example, "~/js/a.js"
            // becomes the GetRootUrl result followed by "/js/a.js", because only "~" is cut off,
            // and "/css/s.css" simply gets the root in front. Any other URL, such as a
            // protocol-relative "//host/a.js", is left unchanged.
            if (Context.NeedPrependDomain && (Context.HttpContext != null))
            {
                var rootUrl = Context.HttpContext.GetRootUrl();
                if (url.StartsWith("~"))
                {
                    url = rootUrl + url.Substring(1);
                }
                else if (url.StartsWith("/") && !url.StartsWith("//"))
                {
                    url = rootUrl + url;
                }
            }
            return url;
        }
    }
}
