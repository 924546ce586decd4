using Kit.Helpers.Web.TagHelpers;
using Kit.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Razor.Infrastructure;
using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.Encodings.Web;

namespace Kit.Helpers.Mvc.TagHelpers
{
   /// <summary>
   /// Represents an HTML style sheet reference for a web app and provides a cachebuster and more for web contents.
   /// </summary>
   /// <remarks>See <see cref="BaseContext"/>, <see cref="FileTagHelperContext"/>.</remarks>
   /// <remarks>See <see cref="IHtmlResourceWriter"/>.</remarks>
   [HtmlTargetElement("file", Attributes = "[asp-path-exact^='~/']", TagStructure = TagStructure.WithoutEndTag)]
   [HtmlTargetElement("file", Attributes = "type", TagStructure = TagStructure.WithoutEndTag)]
   [HtmlTargetElement("file", Attributes = "asp-context", TagStructure = TagStructure.WithoutEndTag)]
   public partial class FileTagHelper : UrlResolutionTagHelper
   {
      /// <summary>
      /// Gets the <see cref="T:Microsoft.AspNetCore.Razor.TagHelpers.TagHelper"/> setting used for ordering relative to
      /// other <see cref="T:Microsoft.AspNetCore.Razor.TagHelpers.TagHelper"/>s that execute in the same scope.
      /// </summary>
      /// <value>Any negative value is treated as <c>int.MinValue</c>.</value>
      public override int Order { get => int.MinValue; }

      /// <summary>
      /// The context to use.
      /// </summary>
      [HtmlAttributeName("asp-context")]
      public FileTagHelperContext Context { get => mContext; set => mContext = value; }

      /// <summary>
      /// The path to an asset if not already specified. Path to a file relative to the current executing directory.
      /// </summary>
      [HtmlAttributeName("asp-path-exact")]
      public string Path { get => mPath; set => mPath = value; }

      /// <summary>
      /// The type of resource if not already specified.
      /// </summary>
      [HtmlAttributeName("type")]
      public FileTagHelperContext.LoadEntityType Type { get => mType; set => mType = value; }

      /// <summary>
      /// The cache priority change mode for files.
      /// </summary>
      [HtmlAttributeName("priority-mode")]
      public FileTagHelperContext.PriorityChangeMode PriorityChangeMode { get => mPriorityChangeMode; set => mPriorityChangeMode = value; }

      /// <summary>
      /// The paths include globing patterns to using include files on the vms auto loader. Path to a file relative to the current executing directory.
      /// </summary>
      [HtmlAttributeName("asp-path-include")]
      public string PathInclude { get => mPathInclude; set => mPathInclude = value; }

      /// <summary>
      /// The paths exclude globing patterns to using exclude files on the vms auto loader. Path to a file relative to the current executing directory.
      /// </summary>
      [HtmlAttributeName("asp-path-exclude")]
      public string PathExclude { get => mPathExclude; set => mPathExclude = value; }

      /// <summary>
      /// The environment can be read by subclasses and the assembly, but this property gives no way
      /// to replace it.
      /// </summary>
      protected internal IWebHostEnvironment HostingEnvironment { get => mHostingEnvironment; }

      /// <remarks>For cache dependency and caching it as a file.</remarks>
      protected internal IMemoryCache Cache { get => mMemCache; }

      /// <summary>
      /// Unlike the environment and the cache, the globbing builder has a setter, so subclasses or
      /// assembly code can swap in their own instance.
      /// </summary>
      protected internal GlobbingUrlBuilder GlobbingUrlBuilder { get => mGlobbingUrlBuilder; set => mGlobbingUrlBuilder = value; }

      /// <summary>
      /// Throws before touching output, so this method never alters the rendered element.
      /// </summary>
      public override void Process(TagHelperContext context, TagHelperOutput output)
      {
         // Context is checked first, so a missing asp-context is reported by name even when the
         // Razor context or output is also null.
         if (Context == null) throw new ArgumentNullException(nameof(Context));
         if (context == null) throw new ArgumentNullException(nameof(context));
         if (output == null) throw new ArgumentNullException(nameof(output));
      }

   }
}
