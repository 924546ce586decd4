/*
 * String helpers: formatting, suffixes, case-insensitive comparison, MIME types by extension,
 * enum parsing, SQLite connection strings, "~" paths and the TryParseTo family. Each TryParseTo
 * reads with the invariant culture and gives its default (or null) for null, empty or bad text.
 */
using System.Globalization;
using System.Xml;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Data.Sqlite;

namespace Kit.Helpers;

/// <summary>
/// Набор методов расширения для <see cref="string"/>
/// </summary>
public static class SystemStringExtensionMethods {

    /// <summary>
    /// One provider is shared by all GetMimeType calls, so its extension table is built once, when
    /// the class is first used.
    /// </summary>
    private static readonly FileExtensionContentTypeProvider _contentTypeProvider = new FileExtensionContentTypeProvider();

    /// <summary>
    /// string.Format uses the current culture for numbers and dates in args. For example, "{0}-{1}"
    /// with 1 and 2 gives "1-2", and a placeholder index beyond args throws FormatException.
    /// </summary>
    public static string ApplyFormat(this string format, params object?[] args) => string.Format(format, args);

    /// <summary>
    /// Null or empty input gives an empty string instead of the bare suffix. For example, "5" with
    /// " kg" gives "5 kg", while "" gives "".
    /// </summary>
    public static string AddSufixIsNotEmpty(this string? value, string sufix) => string.IsNullOrEmpty(value) ? string.Empty : value + sufix;

    /// <summary>
    /// The ordinal case-insensitive compare makes no lower-cased copies. Two nulls are equal, but
    /// null and "" are not.
    /// </summary>
    public static bool ToLowerEquals(this string? value, string? other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A null value gives false instead of throwing, and an empty prefix matches any non-null
    /// value.
    /// </summary>
    public static bool ToLowerStartsWith(this string? value, string prefix) => value != null && value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// MIME type by the file extension, "application/octet-stream" when the extension is unknown.
    /// </summary>
    public static string GetMimeType(this string fileName) =>
        _contentTypeProvider.TryGetContentType(fileName, out var contentType) ? contentType : "application/octet-stream";

    /// <summary>
    /// Removes every occurrence of part.
    /// </summary>
    public static string Remove(this string value, string part) => value.Replace(part, string.Empty);

    /// <summary>
    /// Enum.Parse throws ArgumentException for text naming no member, while numeric text such as
    /// "2" parses even when no member has that value.
    /// </summary>
    public static TEnum ParseToEnum<TEnum>(this string value, bool ignoreCase) where TEnum : struct, Enum => Enum.Parse<TEnum>(value, ignoreCase);

    /// <summary>
    /// The mode name is parsed case-insensitively, so "readonly" selects SqliteOpenMode.ReadOnly.
    /// An unknown name throws before the builder is created.
    /// </summary>
    public static string CreateSQLiteConnectionString(this string fileName, string mode = nameof(SqliteOpenMode.ReadWriteCreate)) =>
        new SqliteConnectionStringBuilder { DataSource = fileName, Mode = mode.ParseToEnum<SqliteOpenMode>(true) }.ToString();

    /// <summary>
    /// A leading "~" stands for the application's base directory; any other value is returned as
    /// it is.
    /// </summary>
    public static string ServerMapPath(this string path)
    {
        // Null is returned as null despite the non-nullable return type.
        if (path == null || !path.StartsWith('~')) return path!;
        // Slashes are trimmed after the tildes so Path.Combine gets a relative part, because a
        // rooted second argument would make it drop the base directory. For example,
        // "~/logs/a.txt" becomes the base directory joined with "logs/a.txt".
        return Path.Combine(AppContext.BaseDirectory, path.TrimStart('~').TrimStart('/', '\\'));
    }

    #region TryParseTo

    public static int TryParseToInt32(this string? value) => value.TryParseToInt32(default);
    public static int TryParseToInt32(this string? value, int @default) => value.TryParseToInt32Nulable() ?? @default;
    /// <summary>
    /// NumberStyles.Integer allows surrounding whitespace and a leading sign, but no separators or
    /// decimals. So " -42 " gives -42, while "1,000", "4.0" and the out-of-range "3000000000" give
    /// null.
    /// </summary>
    public static int? TryParseToInt32Nulable(this string? value) => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : null;

    public static long TryParseToInt64(this string? value) => value.TryParseToInt64Nulable() ?? default;
    public static long? TryParseToInt64Nulable(this string? value) => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : null;

    public static ulong TryParseToUInt64(this string? value) => value.TryParseToUInt64Nulable() ?? default;
    /// <summary>
    /// "-1" fails for ulong and gives null rather than wrapping around.
    /// </summary>
    public static ulong? TryParseToUInt64Nulable(this string? value) => ulong.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : null;

    /// <summary>
    /// Unlike the int overloads this has no default parameter, so "40000", which overflows short,
    /// gives 0.
    /// </summary>
    public static short TryParseToShort(this string? value) => short.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : default;

    public static byte TryParseToByte(this string? value, byte @default) => byte.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : @default;

    public static bool TryParseToBool(this string? value) => value.TryParseToBool(default);
    /// <summary>
    /// bool.TryParse accepts "true" or "FALSE" in any case, but "1" and "yes" fall back to the
    /// default.
    /// </summary>
    public static bool TryParseToBool(this string? value, bool @default) => bool.TryParse(value, out var result) ? result : @default;

    public static Guid TryParseToGuid(this string? value) => value.TryParseToGuid(default);
    public static Guid TryParseToGuid(this string? value, Guid @default) => value.TryParseToGuidNulable() ?? @default;
    public static Guid? TryParseToGuidNulable(this string? value) => value.TryParseToGuidNulable(null);
    public static Guid? TryParseToGuidNulable(this string? value, Guid? @default) => Guid.TryParse(value, out var result) ? result : @default;

    public static decimal TryParseToDecimal(this string? value, decimal @default) => value.TryParseToDecimalNulable() ?? @default;
    /// <summary>
    /// NumberStyles.Number allows thousands separators and a decimal point but no exponent. So
    /// "1,234.5" gives 1234.5, and "1e3" gives null.
    /// </summary>
    public static decimal? TryParseToDecimalNulable(this string? value) => decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var result) ? result : null;

    public static double TryParseToDouble(this string? value, double @default) => value.TryParseToDoubleNulable() ?? @default;
    /// <summary>
    /// Float plus AllowThousands accepts exponents and commas, so "1e3" gives 1000 and "1,000.5"
    /// gives 1000.5.
    /// </summary>
    public static double? TryParseToDoubleNulable(this string? value) => double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result) ? result : null;

    /// <summary>
    /// Reads the XML round-trip date form that SetElementValue(DateTime) writes.
    /// </summary>
    public static DateTime? TryParseToDateXMLNullable(this string? value)
    {
        if (string.IsNullOrEmpty(value)) return null;
        try
        {
            // RoundtripKind sets Kind from the text: a trailing "Z" gives Utc, an offset gives
            // Local, and neither gives Unspecified.
            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
        }
        catch (FormatException)
        {
            // Only FormatException is caught, so text that is not an XML date gives null.
            return null;
        }
    }

    /// <summary>
    /// Despite the Nullable in its name, this overload never returns null; it falls back to the
    /// given default.
    /// </summary>
    public static DateTime TryParseToDateXMLNullable(this string? value, DateTime @default) => value.TryParseToDateXMLNullable() ?? @default;

    #endregion TryParseTo
}
