/*
 * Extends the built-in script tag helper so that, after the base rendering, root-relative src
 * values are made absolute by prefixing HttpContext.GetRootUrl(). It is triggered by asp-context,
 * asp-prepend-domain or asp-await-collection, but the prefix is applied only when
 * NeedPrependDomain is true and HttpContext is not null.
 */
using System;

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;
using System.Text.Encodings.Web;

namespace Kit.Helpers.Mvc.TagHelpers
{
    [HtmlTargetElement("script", Attributes = "asp-context")]
    [HtmlTargetElement("script", Attributes = "asp-prepend-domain")]
    [HtmlTargetElement("script", Attributes = "asp-await-collection")]
    public class ScriptTagHelper : Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper
    {
        #region properties

        [HtmlAttributeName("asp-context")]
        public HttpContext HttpContext { get; set; }
        [HtmlAttributeName("asp-prepend-domain")]
        public bool NeedPrependDomain { get; set; }

        #endregion
        public ScriptTagHelper(IWebHostEnvironment hostingEnvironment, TagHelperMemoryCacheProvider cacheProvider, IFileVersionProvider fileVersionProvider, HtmlEncoder htmlEncoder, JavaScriptEncoder javaScriptEncoder, IUrlHelperFactory urlHelperFactory) : base(hostingEnvironment, cacheProvider, fileVersionProvider, htmlEncoder, javaScriptEncoder, urlHelperFactory)
        {
        }
        public override async Task ProcessAsync(TagHelperContext context, TagHelperOutput output)
        {
            // The base runs first, so any version stamp or extra script markup it produces is
            // already present and gets rewritten too. The framework's script helper does its work
            // in ProcessAsync, so that is the method extended here.
            await base.ProcessAsync(context, output);
            if (NeedPrependDomain && (HttpContext != null))
            {
                var rootUrl = HttpContext.GetRootUrl();
                // If src is present, a value starting with "~" loses that character and gets the
                // root prepended, while a value starting with a single "/" simply gets the root
                // prepended. Other values, such as protocol-relative "//host/...", are written back
                // unchanged.
                var urlAttr = output.Attributes["src"];
                if (urlAttr != null)
                {
                    var url = urlAttr.Value.ToString();
                    if (url.StartsWith("~"))
                    {
                        url = rootUrl + url.Substring(1);
                    }
                    else if (url.StartsWith("/") && !url.StartsWith("//"))
                    {
                        url = rootUrl + url;
                    }
                    output.Attributes.SetAttribute("src", url);
                }
                else
                {
                    // Without a src attribute, any scripts the base wrote into PostElement are
                    // fixed by text replacement. For example, `src="/js/a.js"` becomes `src="` +
                    // root + `/js/a.js"`, and `src="~/` is handled the same way.
                    if (output.PostElement != null && !output.PostElement.IsEmptyOrWhiteSpace)
                    {
                        var val = output.PostElement.GetContent();
                        val = val.Replace("src=\"/", "src=\"" + rootUrl + "/").Replace("src=\"~/", "src=\"" + rootUrl + "/");
                        output.PostElement.SetHtmlContent(val);
                    }
                }
            }
        }
    }
}
