/*
 * Builds SelectListItem sequences for dropdowns from any item collection, and produces controller
 * action URLs from a typed lambda instead of string names. The ToSelectList overloads differ only
 * in how each item's value and text become strings and how the Selected flag is decided. All of
 * them are deferred LINQ projections, so the selectors run again, and new items are made, each
 * time the result is enumerated. Action takes the controller name from the generic type and the
 * action name from the lambda, then passes both to IUrlHelper.Action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Linq.Expressions;
using System.Reflection;

namespace Kit.Helpers
{
    public static class SystemWebMvcExtensions
    {
        #region ToSelectList

        public static IEnumerable<SelectListItem> ToSelectList<T>(this IEnumerable<T> items,
            Func<T, object> valueSelector, Func<T, object> textSelector)
        {
            // Only the selectors are checked here. A null items sequence is reported by
            // Enumerable.Select, and a selector that returns null makes ToString throw
            // NullReferenceException during enumeration.
            if (valueSelector == null) throw new ArgumentNullException("valueSelector");
            if (textSelector == null) throw new ArgumentNullException("textSelector");

            return items.Select(i => new SelectListItem() { Value = valueSelector(i).ToString(), Text = textSelector(i).ToString() });            
        }

        public static IEnumerable<SelectListItem> ToSelectList<T>(this IEnumerable<T> items,
            Func<T, string> valueSelector, Func<T, string> textSelector)
        {
            if (valueSelector == null) throw new ArgumentNullException("valueSelector");
            if (textSelector == null) throw new ArgumentNullException("textSelector");

            return items.Select(i => new SelectListItem() { Value = valueSelector(i), Text = textSelector(i) });            
        }

        public static IEnumerable<SelectListItem> ToSelectList<T, TValue, TText>(this IEnumerable<T> items,
         Func<T, TValue> valueSelector, Func<T, TText> textSelector, Func<T, bool> disabled)
        {
            if (valueSelector == null) throw new ArgumentNullException("valueSelector");
            if (textSelector == null) throw new ArgumentNullException("textSelector");

            // Null values and texts map to empty strings. valueSelector and textSelector can each
            // run twice per item, so they should return the same result every time.
            return items.Select(i 
                => new SelectListItem()
                {
                    Value = valueSelector(i) != null ? valueSelector(i).ToString() : string.Empty,
                    Text = textSelector(i) != null ? textSelector(i).ToString() : string.Empty,
                    Disabled = disabled(i)
                });
        }

        public static IEnumerable<SelectListItem> ToSelectList<T, TValue, TText>(this IEnumerable<T> items,
            Func<T, TValue> valueSelector, Func<T, TText> textSelector, TValue selectedValue)
        {
            if (valueSelector == null) throw new ArgumentNullException("valueSelector");
            if (textSelector == null) throw new ArgumentNullException("textSelector");

            // Selected uses the default equality comparer for TValue, so value 3 against
            // selectedValue 3 selects the item, while string values compare ordinally and case
            // matters.
            return items.Select(i => new SelectListItem()
            {
                Value = valueSelector(i) != null ? valueSelector(i).ToString() : string.Empty,
                Text = textSelector(i) != null ? textSelector(i).ToString() : string.Empty,
                Selected = EqualityComparer<TValue>.Default.Equals(valueSelector(i), selectedValue)
            });
        }

        public static IEnumerable<SelectListItem> ToSelectList<T, TValue, TText>(this IEnumerable<T> items,
            Func<T, TValue> valueSelector, Func<T, TText> textSelector, IEnumerable<TValue> selectedValues)
        {
            if (valueSelector == null) throw new ArgumentNullException("valueSelector");
            if (textSelector == null) throw new ArgumentNullException("textSelector");

            // Contains runs once per item, so a lazy selectedValues sequence is re-enumerated for
            // every item. A null set leaves every item unselected.
            return items.Select(i => new SelectListItem()
            {
                Value = valueSelector(i) != null ? valueSelector(i).ToString() : string.Empty,
                Text = textSelector(i) != null ? textSelector(i).ToString() : string.Empty,
                Selected = selectedValues != null && (selectedValues.Contains(valueSelector(i)))
            });
        }
        #endregion

        #region Nameof lambda
        /// <summary>
        /// Expects the lambda body to be a conversion wrapping a method call whose target is a
        /// constant MethodInfo, and returns that method's Name. Any other expression shape makes
        /// one of the casts fail.
        /// </summary>
        private static string GetLambdaAction(LambdaExpression actionSelector)
        {
            var body = (UnaryExpression)actionSelector.Body;

            var call = (MethodCallExpression)body.Operand;

            var constant = (ConstantExpression)call.Object;

            var method = (MethodInfo)constant.Value;

            return method.Name;
        }

        public static string Action<TController>(this IUrlHelper urlHelper, Expression<Func<TController, Delegate>> actionSelector, object values = null, string protocol = null)
    where TController : Controller
        {
            string controllerName = typeof(TController).Name;

            // The class's own name is used, so HomeController becomes "Home". The suffix test
            // ignores case, and a class named exactly Controller keeps its name because of the
            // length check.
            if (controllerName.EndsWith("Controller", StringComparison.OrdinalIgnoreCase) && controllerName.Length > "Controller".Length)
            {
                controllerName = controllerName.Remove(controllerName.Length - "Controller".Length, "Controller".Length);
            }

            return urlHelper.Action(GetLambdaAction(actionSelector), controllerName, values, protocol);
        }
        #endregion
    }
}
