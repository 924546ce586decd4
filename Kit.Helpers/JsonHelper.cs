/*
 * JSON through System.Text.Json. JsonSerialize can let Cyrillic through unescaped, leave out null
 * properties and indent its output; JsonDeserialize reads property names case-insensitively and
 * throws on null or malformed text.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace Kit.Helpers;

public static class JsonHelper
{
    /// <summary>
    /// The given options, when any, are the base that the three flags are applied to.
    /// </summary>
    public static string JsonSerialize(this object obj, bool enableCyrillic, bool ignoreNullValues, bool writeIndented, JsonSerializerOptions? options = null)
    {
        options = options == null ? new JsonSerializerOptions() : new JsonSerializerOptions(options);
        if (enableCyrillic) options.Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Cyrillic);
        if (ignoreNullValues) options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
        if (writeIndented) options.WriteIndented = true;
        return JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), options);
    }

    public static T JsonDeserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
    }
}
