/*
 * Stream helpers. One reads a stream into a byte array. The other computes a lowercase hex hash
 * with any HashAlgorithm type that has a public static parameterless Create method, which it finds
 * by reflection and invokes.
 */
using System.Reflection;
using System.Security.Cryptography;

namespace Kit.Helpers;

/// <summary>
/// Набор методов расширения для <see cref="Stream"/>
/// </summary>
public static class SystemIOStreamExtentions {

    /// <summary>
    /// Считывает поток в массив байтов.
    /// </summary>
    public static byte[] ReadFromStream(this Stream stream) {
        byte[] buffer = new byte[32768];
        using (MemoryStream ms = new MemoryStream()) {
            while (true) {
                // Reads 32 KB chunks from the current position until Read returns 0. The stream
                // position is not restored afterwards.
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    break;
                ms.Write(buffer, 0, read);
            }
            return ms.ToArray();
        }
    }


    /// <summary>
    /// Вычисляет хеш.
    /// </summary>
    /// <typeparam name="THashAlgorithm">Тип наследника <see cref="HashAlgorithm"/>.</typeparam>
    /// <param name="stream">Поток.</param>
    public static string ComputeHash<THashAlgorithm>(this Stream stream)
        where THashAlgorithm : HashAlgorithm {

        Type type = typeof(THashAlgorithm);
        MethodInfo createMethod = type.GetMethods(BindingFlags.Public | BindingFlags.Static).SingleOrDefault(
            x => x.Name == "Create" && x.GetParameters().Length == 0);
        if (createMethod == null) {
            throw new InvalidOperationException("Тип " + type.FullName + " не имеет статического метода Create().");
        }

        using (THashAlgorithm algorithm = (THashAlgorithm)createMethod.Invoke(null, null)) {
            // Gives hex without dashes, lowercased: hash bytes AB 01 become "AB-01" and then
            // "ab01".
            string hash = BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            // Seekable streams are rewound to 0 after hashing so the caller can read them again.
            // The hash covers only the bytes from the position the stream had on entry.
            if (stream.CanSeek)
                stream.Position = 0;
            return hash;
        }
    }
}
