/*
 * Rewrites the attributes of any element that carries asp-viewmodel, so markup written for a newer
 * Bootstrap version renders with an older one. Process acts only when a view model is bound, its
 * NeedLoadBootstrap is false, and the element has attributes. In that case, class tokens are
 * renamed according to the model's downgrade flags, and data-bs- attribute names lose their "bs-"
 * segment. The rewritten attributes then replace the originals in their original order.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Razor.TagHelpers;
using System.Collections.Generic;
using System.Linq;

namespace Kit.Helpers.Mvc.TagHelpers;

/// <summary>
/// Помогает корректно отображать верстку Bootstrap (с учетом BootstrapOptions в BaseViewModel).
/// Использование: asp-viewmodel="Model"
/// </summary>
[HtmlTargetElement(Attributes = "asp-viewmodel", TagStructure = TagStructure.NormalOrSelfClosing)]
public class BootstrapTagHelper : TagHelper
{
    /// <summary>
    /// Bound from the same attribute that HtmlTargetElement targets, so it is available on every
    /// element this helper processes.
    /// </summary>
    [HtmlAttributeName("asp-viewmodel")]
    public BaseViewModel Model { get; set; } = null!;

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        base.Process(context, output);

        if (!(Model != null && !Model.NeedLoadBootstrap) || output.Attributes.IsNullOrEmpty())
        {
            return;
        }

        // Select is lazy over output.Attributes, so the attributes are read during the ForEach
        // below, which has to finish before the attributes are cleared.
        var keyValuePairs = output.Attributes
            .Select(x => new KeyValuePair<string, string>(x.Name, x.Value?.ToString() ?? string.Empty));
           
        List<KeyValuePair<string, string>> keyValuePairsNew = new();
        
        keyValuePairs.ForEach(x =>
        {
            string newName = x.Key;
            string newValue = x.Value?.ToString() ?? string.Empty;

            // Only the class value and data-bs- names change; every other attribute is copied as
            // it is.
            if (x.Key.ToLowerEquals("class"))
            {
                newValue = ProcessClassAttributeValue(newValue);
            }
            else if (x.Key.ToLowerStartsWith("data-bs-"))
            {
                newName = ProcessDataBsAttributeName(x.Key);
            }

            keyValuePairsNew.Add(new KeyValuePair<string, string>(newName, newValue));
        });             

        // Clearing and re-adding in list order keeps the original attribute order while letting
        // renamed keys take the old ones' places.
        output.Attributes.Clear();

        keyValuePairsNew.ForEach(x => output.Attributes.SetAttribute(x.Key, x.Value));
    }

    private string ProcessClassAttributeValue(string value)
    {
        // Splits on single spaces, so empty tokens from repeated spaces pass through unchanged.
        return (value ?? string.Empty)
                .Split(' ')
                .ToList()
                .Select(x =>
                {
                    if (Model.NeedDowngradeBootstrap)
                    {
                        // Margin and padding start/end classes become left/right ones, for example
                        // "ms-auto" to "ml-auto" and "pe-3" to "pr-3"; the prefix test is
                        // case-sensitive.
                        if (x.StartsWith("ms-")) return "ml-" + x[3..];
                        if (x.StartsWith("me-")) return "mr-" + x[3..];
                        if (x.StartsWith("ps-")) return "pl-" + x[3..];
                        if (x.StartsWith("pe-")) return "pr-" + x[3..];
                    }                    

                    if (Model.NeedDowngradeFaIcons)
                    {
                        // Under NeedDowngradeFaIcons the "fa-solid" style class becomes "fa".
                        if (x.ToLowerEquals("fa-solid")) return "fa";
                    }
                    
                    return x;
                })
                .Join(" ");
    }

    private string ProcessDataBsAttributeName(string value)
    {
        // Keeps "data-" and drops the "bs-" segment, so "data-bs-target" becomes "data-target";
        // everything after the prefix keeps its case.
        return "data-" + value["data-bs-".Length..];
    }
}
