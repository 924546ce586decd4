/*
 * Adds one extra option, such as a placeholder, to a drop-down option list, either at the front or
 * at the end, and returns the list that now holds it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Kit.Helpers.Extension.Entities
{
    public static class IdTitleExtensions
    {
        public static IEnumerable<SelectListItem> AddSelectListItem(
            this IEnumerable<SelectListItem> selectListItems, string title, string value,
            bool selected = false, bool insertFirst = true)
        {
            var selectListItem = new SelectListItem { Text = title, Value = value, Selected = selected };

            // A writable list passed in is changed in place and returned as is; any other sequence
            // is copied first, so the caller's original sequence stays untouched.
            var localSelectListItems = selectListItems is IList<SelectListItem> list && !list.IsReadOnly ? list :
                                       selectListItems.ToList();

            if (insertFirst)
            {
                localSelectListItems.Insert(0, selectListItem);
            }
            else
            {
                localSelectListItems.Add(selectListItem);
            }

            return localSelectListItems;
        }

        /// <summary>
        /// The value is turned into option text with ToString, so a null value throws before
        /// anything is added.
        /// </summary>
        public static IEnumerable<SelectListItem> AddSelectListItem(
            this IEnumerable<SelectListItem> selectListItems, string title, object value,
            bool selected = false, bool insertFirst = true) => selectListItems.AddSelectListItem(title, value.ToString(), selected, insertFirst);
    }
}
