/*
 * Extends the framework link tag helper for self-closing <link> elements with asp-context or
 * asp-prepend-domain. It requires a bound HttpContext and lets the base helper build the element.
 * Then, when asp-prepend-domain is true, it rewrites href as a root-relative path with environment
 * variables expanded.
 */
using Kit.Helpers.Web.TagHelpers;
using Kit.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Razor.TagHelpers;
using System;
using System.Linq;

namespace Kit.Helpers.Mvc.TagHelpers
{
   /// <summary>
   /// <see cref="ITagHelper"/> implementation targeting &lt;link&gt; elements that supports fallback href paths.
   /// </summary>
   /// <remarks>See <see cref="BaseContext"/>.</remarks>
   [HtmlTargetElement("link", Attributes = "asp-context", TagStructure = TagStructure.WithoutEndTag)]
   [HtmlTargetElement("link", Attributes = "asp-prepend-domain", TagStructure = TagStructure.WithoutEndTag)]
   public partial class LinkTagHelper : global::Microsoft.AspNetCore.Mvc.TagHelpers.LinkTagHelper
   {
      /// <summary>
      /// The context to use.
      /// </summary>
      [HtmlAttributeName("asp-context")]
      public HttpContext HttpContext
      {
         get => mHttpContext;
         set => mHttpContext = value;
      }

      /// <summary>
      /// Value indicating whether to prepend the domain from the config.
      /// </summary>
      [HtmlAttributeName("asp-prepend-domain")]
      public bool NeedPrependDomain { get; set; }

      public override void Process(TagHelperContext context, TagHelperOutput output)
      {
         // A null asp-context stops rendering with an exception before the base helper runs.
         if (HttpContext == null)
         {
            throw new ArgumentNullException(nameof(HttpContext));
         }

         // Runs before the rewrite so that the value trimmed below is the href as the base helper
         // left it.
         base.Process(context, output);

         if (!output.Attributes.ContainsName("href") || !NeedPrependDomain)
         {
            return;
         }

         var attribute = output.Attributes.FirstOrDefault(m => m.Name.Equals("href", StringComparison.OrdinalIgnoreCase));

         // Leading slashes are stripped and one is put back, so "/css/a.css" stays "/css/a.css"
         // while "//cdn/a.css" becomes "/cdn/a.css"; variables not defined in the environment are
         // left as written.
         var path = Environment.ExpandEnvironmentVariables((attribute.Value as string).TrimStart(new char[] { '/' }));

         output.Attributes.SetAttribute(attribute.Name, $"/{path}");
      }

   }
}
