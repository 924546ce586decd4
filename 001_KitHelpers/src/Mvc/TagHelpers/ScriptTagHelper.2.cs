/*
 * Extends the framework script tag helper for <script> elements with asp-context,
 * asp-prepend-domain or asp-await-collection. It requires a bound HttpContext and lets the base
 * helper build the element. Then, when asp-prepend-domain is true, it rewrites src as a
 * root-relative path with environment variables expanded.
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
   /// <see cref="ITagHelper"/> implementation targeting &lt;script&gt; elements that supports fallback src paths.
   /// </summary>
   /// <remarks>See <see cref="BaseContext"/>.</remarks>
   [HtmlTargetElement("script", Attributes = "asp-context")]
   [HtmlTargetElement("script", Attributes = "asp-prepend-domain")]
   [HtmlTargetElement("script", Attributes = "asp-await-collection")]
   public partial class ScriptTagHelper : global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper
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

         // Runs before the rewrite so that the value trimmed below is the src as the base helper
         // left it.
         base.Process(context, output);

         if (!output.Attributes.ContainsName("src") || !NeedPrependDomain)
         {
            return;
         }

         var attribute = output.Attributes.FirstOrDefault(m => m.Name.Equals("src", StringComparison.OrdinalIgnoreCase));

         // Leading slashes are stripped and one is put back, so "/js/a.js" stays "/js/a.js" while
         // "//cdn/a.js" becomes "/cdn/a.js"; variables not defined in the environment are left as
         // written.
         var path = Environment.ExpandEnvironmentVariables((attribute.Value as string).TrimStart(new char[] { '/' }));

         output.Attributes.SetAttribute(attribute.Name, $"/{path}");
      }
   }
}
