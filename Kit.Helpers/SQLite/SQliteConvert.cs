/*
 * Converts raw values read from the local database into a requested .NET type. It uses a fixed
 * table keyed by the target type and the runtime type of the stored value. The table expects
 * integer-like targets to be stored as long and floating ones as double, while chars, decimals,
 * guids, dates and times are expected as text and parsed with fixed formats. When no entry
 * matches, the value is returned unchanged and only cast, so its stored type must already fit the
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kit.Helpers.SQLite
{
    static class SQliteConvert
    {
        /// <summary>
        /// Each target and source pair appears once, so the first match in the linear search is the
        /// only one.
        /// </summary>
        static readonly IEnumerable<ConverterItem> _typeConverters = new List<ConverterItem>()
        {
            new ConverterItem(typeof(bool), typeof(long), (value) => System.Convert.ToBoolean(value)),
            new ConverterItem(typeof(byte), typeof(long), (value) => System.Convert.ToByte(value)),
            new ConverterItem(typeof(char), typeof(string), (value) => System.Convert.ToChar(value.ToString())),
            new ConverterItem(typeof(DateOnly), typeof(string), (value) => DateOnly.ParseExact(value.ToString(),"yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)),
            new ConverterItem(typeof(DateTime), typeof(string), (value) => DateTime.ParseExact(value.ToString(),"yyyy-MM-dd HH:mm:ss.FFFFFFF", System.Globalization.CultureInfo.InvariantCulture)),
            new ConverterItem(typeof(DateTimeOffset), typeof(string), (value) => DateTimeOffset.ParseExact(value.ToString(),"yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", System.Globalization.CultureInfo.InvariantCulture)),
            new ConverterItem(typeof(decimal), typeof(string), (value) => System.Convert.ToDecimal(value.ToString(), System.Globalization.CultureInfo.InvariantCulture)),
            new ConverterItem(typeof(double), typeof(double), (value) => value),
            new ConverterItem(typeof(Guid), typeof(string), (value) => Guid.Parse(value.ToString())),
            new ConverterItem(typeof(short), typeof(long), (value) => System.Convert.ToInt16(value)),
            new ConverterItem(typeof(int), typeof(long), (value) => System.Convert.ToInt32(value)),
            new ConverterItem(typeof(long), typeof(long), (value) => value),
            new ConverterItem(typeof(sbyte), typeof(long), (value) => System.Convert.ToSByte(value)),
            new ConverterItem(typeof(float), typeof(double), (value) => System.Convert.ToSingle(value)),
            new ConverterItem(typeof(string), typeof(string), (value) => value.ToString()),
            new ConverterItem(typeof(TimeOnly), typeof(string), (value) => TimeOnly.ParseExact(value.ToString(),"HH:mm:ss.FFFFFFF", System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None)),
            new ConverterItem(typeof(TimeSpan), typeof(string), (value) => TimeSpan.ParseExact(value.ToString(),"c", System.Globalization.CultureInfo.InvariantCulture)),
            new ConverterItem(typeof(ushort), typeof(long), (value) => System.Convert.ToUInt16(value)),
            new ConverterItem(typeof(uint), typeof(long), (value) => System.Convert.ToUInt32(value)),
            new ConverterItem(typeof(ulong), typeof(long), (value) => System.Convert.ToUInt64(value))
        };

        public static TValue Convert<TValue>(object value)
        {
            // A null value (a scalar query that found no row) and a DBNull value match no entry,
            // so they are returned as they are: null for a reference type, as the PostgreSQL
            // helper's cast gives.
            var valueType = value?.GetType();
            var targetType = typeof(TValue);

            // Types must match exactly, so a nullable target such as int? finds no entry.
            var converterItem = _typeConverters.FirstOrDefault(x => x.Tgt == targetType && x.Src == valueType);

            // For example, a long of 7 requested as int runs the int converter, while a double
            // requested as decimal finds no entry and the cast throws InvalidCastException.
            return (TValue)(converterItem?.Func?.Invoke(value) ?? value);
        }

        /// <summary>
        /// One table entry: the requested type, the stored runtime type and the function that maps
        /// one to the other.
        /// </summary>
        class ConverterItem
        {
            public Type Tgt { get; set; }
            public Type Src { get; set; }
            public Func<object, object> Func { get; set; }
            public ConverterItem(Type tgt, Type src, Func<object, object> func)
            {
                Tgt = tgt;
                Src = src;
                Func = func;
            }
        }
    }
}
