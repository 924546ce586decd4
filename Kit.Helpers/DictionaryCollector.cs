/*
 * Builds a map from the values of a type's public constants to the text of their Description
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Kit.Helpers
{
    public static class DictionaryCollector
    {
        public static IDictionary<string, string> GetConstantsWithDescriptions<T>()
        {
            return GetConstantsWithDescriptions(typeof(T));
        }

        public static IDictionary<string, string> GetConstantsWithDescriptions(Type type)
        {
            var dictionary = new Dictionary<string, string>();

            var fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (var fieldInfo in fields)
            {
                // IsLiteral combined with not IsInitOnly selects const fields only, so static
                // readonly fields are skipped.
                if (fieldInfo.IsLiteral && !fieldInfo.IsInitOnly)
                {
                    var key = fieldInfo.GetValue(null)?.ToString();
                    var attribute = fieldInfo.GetCustomAttribute<DescriptionAttribute>();
                    if (attribute != null)
                    {
                        // Entries are keyed by the value's ToString. Two constants with equal
                        // values keep one entry, with the later field overwriting. Constants
                        // without a Description are left out.
                        dictionary[key] = attribute.Description;
                    }
                }
            }
            return dictionary;
        }
    }

}
