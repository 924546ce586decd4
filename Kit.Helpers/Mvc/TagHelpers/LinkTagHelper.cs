/*
 * Extends the built-in link tag helper so that, after the base rendering, root-relative href
 * values are made absolute by prefixing HttpContext.GetRootUrl(). It is triggered by asp-context
 * or asp-prepend-domain, but the prefix is applied only when NeedPrependDomain is true and
 * HttpContext is not null.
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
    [HtmlTargetElement("link", Attributes = "asp-context", TagStructure = TagStructure.WithoutEndTag)]
    [HtmlTargetElement("link", Attributes = "asp-prepend-domain", TagStructure = TagStructure.WithoutEndTag)]
    public class LinkTagHelper : Microsoft.AspNetCore.Mvc.TagHelpers.LinkTagHelper
    {
        #region properties

        [HtmlAttributeName("asp-context")]
        public HttpContext HttpContext { get; set; }
        [HtmlAttributeName("asp-prepend-domain")]
        public bool NeedPrependDomain { get; set; }
        #endregion
        public LinkTagHelper(IWebHostEnvironment hostingEnvironment, TagHelperMemoryCacheProvider cacheProvider, IFileVersionProvider fileVersionProvider, HtmlEncoder htmlEncoder, JavaScriptEncoder javaScriptEncoder, IUrlHelperFactory urlHelperFactory) : base(hostingEnvironment, cacheProvider, fileVersionProvider, htmlEncoder, javaScriptEncoder, urlHelperFactory)
        {
        }

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            // The base runs first, so any version stamp or extra link markup it produces is
            // already present and gets rewritten too.
            base.Process(context, output);
            if (NeedPrependDomain && (HttpContext != null))
            {
                var rootUrl = HttpContext.GetRootUrl();
                // If href is present, a value starting with "~" loses that character and gets the
                // root prepended, while a value starting with a single "/" simply gets the root
                // prepended. Other values, such as protocol-relative "//host/...", are written back
                // unchanged.
                var urlAttr = output.Attributes["href"];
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
                    output.Attributes.SetAttribute("href", url);
                }
                else
                {
                    // Without an href attribute, any links the base wrote into PostElement are
                    // fixed by plain text replacement. For example, `href="/css/a.css"` becomes
                    // `href="` + root + `/css/a.css"`, and `href="~/` is handled the same way.
                    if (output.PostElement != null && !output.PostElement.IsEmptyOrWhiteSpace)
                    {
                        var val = output.PostElement.GetContent();
                        val = val.Replace("href=\"/", "href=\"" + rootUrl + "/").Replace("href=\"~/", "href=\"" + rootUrl + "/");
                        output.PostElement.SetHtmlContent(val);
                    }
                }
            }
        }
    }
}
