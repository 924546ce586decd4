/*
 * Object helpers: JSON round-trips through JsonHelper, reflection-based property setting and
 * dotted-path reading, a minimum-value check, typed cloning, parent-chain walking, and AES
 * encryption of strings to bytes and back. ToAes256 appends its random 16-byte IV after the
 * ciphertext, and FromAes256 splits it off again, so the two work as a pair with the same key.
 * ReadFileAes256 and WriteFileAes256 apply that same layout to a stream.
 */
using System.Collections.Specialized;
using System.Reflection;
using System.Security.Cryptography;

namespace Kit.Helpers;

/// <summary>
/// Набор методов расширения для <see cref="object"/>
/// </summary>
public static class SystemObjectExtensionMethods {

    #region Public Methods

    /// <summary>
    /// Сериализация объекта в строку типа JSON
    /// </summary>
    /// <param name="enableCyrillic">Разрешить или нет кириллилцу в сериализованной строке. (JsonEncodedText)</param>
    /// <returns>Строка JSON</returns>
    public static string ToJSON(this object obj, bool enableCyrillic = false) {
        return JsonHelper.JsonSerialize(obj, enableCyrillic, false, false);
    }

    /// <summary>
    /// Десерилизует строку в объект определенного типа
    /// </summary>
    /// <typeparam name="TObject">Необходимый тип объекта</typeparam>
    /// <param name="json">строка JSON</param>
    /// <returns></returns>
    public static TObject ToObjectFromJSON<TObject>(this string json) {
        return JsonHelper.JsonDeserialize<TObject>(json);
    }

    #endregion Public Methods



    /// <summary>
    /// Устанавливает свойства данному объекту, по ключам-значениям, указанным в NameValueCollection.
    /// </summary>
    /// <param name="properties">Коллекция ключ-значение.</param>
    public static void SetProperties(this object obj, NameValueCollection properties) {
        Type type = obj.GetType();
        foreach (string key in properties.Keys) {
            PropertyInfo property = type.GetProperty(key);
            // Enum properties are parsed from their names with Enum.Parse. Other types go through
            // Convert.ChangeType with the current culture, so parsing "1.5" into a double depends
            // on the decimal separator.
            object value = property.PropertyType.IsEnum
                ? Enum.Parse(property.PropertyType, properties[key])
                : Convert.ChangeType(properties[key], property.PropertyType);
            property.SetValue(obj, value, null);
        }
    }

    /// <summary>
    /// Устанавливает свойства данному объекту, по ключам-значениям, указанным в Dictionary.
    /// </summary>
    /// <param name="properties">Коллекция ключ-значение.</param>
    public static void SetProperties(this object obj, Dictionary<string, object> properties) {
        Type type = obj.GetType();
        foreach (string key in properties.Keys) {
            PropertyInfo property = type.GetProperty(key);
            // Values are assigned as they are, without conversion, so each must already fit the
            // property type.
            object value = properties[key];
            property.SetValue(obj, value, null);
        }
    }

    /// <summary>
    /// Возвращает значение свойства данного объекта.
    /// </summary>
    /// <param name="propertyPath">Наименование свойства.</param>
    /// <returns>Значение свойства. Вернет null, если объект равен null.</returns>
    public static object GetPropertyValue(this object thisObject, string propertyPath) {

        if (thisObject == null) return null;

        // A dotted path walks nested properties: "Address.City" reads Address, then City on that
        // result; a null on the way gives null.
        string[] propertyNames = propertyPath.Split('.');
        foreach (string propertyName in propertyNames) {
            if (thisObject == null) return null;
            PropertyInfo info = thisObject.GetType().GetProperty(propertyName);
            // An unknown segment throws ArgumentOutOfRangeException naming that property.
            if (info == null) throw new ArgumentOutOfRangeException("PropertyName", propertyName, "Property not found.");
            thisObject = info.GetValue(thisObject, null);
        }
        return thisObject;
    }

    /// <summary>
    /// Нормализует значение.
    /// Возвращает value только, если оно больше minValue
    /// </summary>
    /// <param name="currentValue">Значение</param>
    /// <param name="minValue">Минимальное значение</param>
    /// <param name="defaultValue">Возвращаемое значение, если value меньше minValue</param>
    /// <returns></returns>
    public static T Normolize<T>(this T currentValue, T minValue, T defaultValue)
        where T : IComparable<T> {

        // The comparison is strict: 5.Normolize(5, 10) gives 10 and 6.Normolize(5, 10) gives 6.
        return currentValue.CompareTo(minValue) > 0
            ? currentValue
            : defaultValue;
    }



    /// <summary>
    /// Создает новый объект, который является копией текущего экземпляра.
    /// </summary>
    /// <returns></returns>
    public static T CreateClone<T>(this T thisObject)
        where T : ICloneable => (T)thisObject.Clone();



    /// <summary>
    /// Возвращает сам объект и всех его предков, получаемых указанным делегатом.
    /// </summary>
    /// <param name="GetParent">Делегат, возвращающий родителя объекта.</param>
    public static IEnumerable<T> AscendantsOrSelf<T>(this T obj, Func<T, T> GetParent)
        where T : class {

        // Because the method is an iterator, these checks and every GetParent call run only when
        // the result is enumerated, not at the call.
        if (obj == null) throw new ArgumentNullException("obj");
        if (GetParent == null) throw new ArgumentNullException("GetParent");

        // The object itself comes first, then each parent until GetParent returns null.
        yield return obj;
        T parent = GetParent(obj);
        while (parent != null) {
            yield return parent;
            parent = GetParent(parent);
        }
    }



    /// <summary>
    /// Получает значение в виде строки.
    /// </summary>
    public static string ToStringOrEmpty(this object obj)
        => obj == null ? string.Empty : obj.ToString();






    public static byte[] ToAes256(this string src, byte[] aeskey) {
        Aes aes = Aes.Create();
        // A fresh random IV on every call makes repeated encryptions of the same text differ.
        aes.GenerateIV();
        // The key length picks the AES size, so a 32-byte key gives AES-256. Aes.Create defaults
        // to CBC mode with PKCS7 padding.
        aes.Key = aeskey;

        byte[] encrypted;
        using (MemoryStream memoryStream = new MemoryStream()) {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write)) {
                using (StreamWriter streamWriter = new StreamWriter(cryptoStream)) {
                    // StreamWriter writes UTF-8. Disposing the writer flushes it and makes the
                    // CryptoStream emit the final padded block, which is why ToArray runs only
                    // after the inner usings end.
                    streamWriter.Write(src);
                }
            }
            encrypted = memoryStream.ToArray();
        }


        // The output is the ciphertext followed by the 16-byte IV. Five ASCII characters pad to
        // one 16-byte block, which gives 32 bytes in total.
        return encrypted
            .Concat(aes.IV)
            .ToArray();
    }

    public static string FromAes256(this byte[] shifr, byte[] aeskey) {
        // The last 16 bytes are taken as the IV and everything before them as ciphertext, matching
        // the layout ToAes256 produces.
        byte[] iv = new byte[16];
        byte[] encryptedData = new byte[shifr.Length - 16];

        // Разделяем массив на зашифрованные данные и вектор инициализации
        for (int i = shifr.Length - 16, j = 0; i < shifr.Length; i++, j++) iv[j] = shifr[i];
        for (int i = 0; i < shifr.Length - 16; i++) encryptedData[i] = shifr[i];


        Aes aes = Aes.Create();
        aes.Key = aeskey;
        aes.IV = iv;

        string result = "";

        using (MemoryStream memoryStream = new MemoryStream(encryptedData)) {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(aes.Key, aes.IV), CryptoStreamMode.Read)) {
                // StreamReader decodes the plaintext as UTF-8 by default, matching the writer in
                // ToAes256.
                using (StreamReader streamReader = new StreamReader(cryptoStream)) {
                    result = streamReader.ReadToEnd();
                }
            }
        }

        return result;
    }

    public static byte[] ReadAllBytes(this Stream instream) {
        // A MemoryStream returns its whole contents whatever its position. Any other stream is
        // copied from its current position to the end.
        if (instream is MemoryStream memoryInput) return memoryInput.ToArray();

        using (MemoryStream memoryStream = new MemoryStream()) {
            instream.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }
    }

    public static string ReadFileAes256(this Stream stream, byte[] aeskey) {
        var data = stream.ReadAllBytes();
        return data.FromAes256(aeskey);
    }

    public static void WriteFileAes256(this Stream stream, string data, byte[] aeskey) {
        var shifr = data.ToAes256(aeskey);

        // Writes at the stream's current position without flushing. The bytes follow the ToAes256
        // layout that ReadFileAes256 expects.
        stream.Write(shifr, 0, shifr.Length);
    }
}
