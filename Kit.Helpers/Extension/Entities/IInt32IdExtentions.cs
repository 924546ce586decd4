/*
 * Builds a lookup keyed by integer id from a sequence of records.
 */
using System.Collections.Generic;

namespace Kit.Helpers.Extension.Entities
{
    public static class IInt32IdExtentions
    {
        public static IDictionary<int, TObject> ConvertToDictionary<TObject>(this IEnumerable<TObject> objects) where TObject : IInt32Id
        {
            var result = new Dictionary<int, TObject>();
            foreach (var obj in objects)
                result.Add(obj.Id, obj);
            return result;
        }
    }
}
