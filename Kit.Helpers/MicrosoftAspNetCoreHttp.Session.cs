/*
 * Keeps typed values in the ASP.NET Core session as JSON strings through JsonHelper. A value
 * stored with SetValue is read back by the same key with GetValue or GetValueOrDefault of a
 * matching type.
 */
using Microsoft.AspNetCore.Http;

namespace Kit.Helpers
{
    public static class MicrosoftAspNetCoreHttpSessionExtentions
    {
        /// <summary>
        /// Возвращает сериализованный из JSON объект по указанному ключу.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="session">Список переменных сеанса.</param>
        /// <param name="key">Ключ записи.</param>
        /// <returns>Объект указанного типа.</returns>
        public static T GetValue<T>(this ISession session, string key)
        {
            // GetString returns null for a missing key, and that null goes straight to
            // JsonDeserialize. Any error it raises reaches the caller.
            var json = session.GetString(key);
            return JsonHelper.JsonDeserialize<T>(json);
        }

        /// <summary>
        /// Возвращает сериализованный из JSON объект по указанному ключу.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="session">Список переменных сеанса.</param>
        /// <param name="key">Ключ записи.</param>
        /// <returns>Объект указанного типа или значение по умолчанию тип T.</returns>
        public static T GetValueOrDefault<T>(this ISession session, string key)
        {
            var json = session.GetString(key);

            try
            {
                // Any exception during deserialization, such as stored JSON that no longer fits T,
                // is swallowed and becomes default(T). For example, that is null for classes and 0
                // for int.
                return JsonHelper.JsonDeserialize<T>(json);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Сериализует указанный объект в JSON и сохраняет его в переменную с указанным ключом.
        /// </summary>
        /// <param name="session">Список переменных сеанса.</param>
        /// <param name="key">Ключ записи.</param>
        /// <param name="obj">Объект из которого нужно получить строку для соранения по указанному ключу.</param>
        public static void SetValue(this ISession session, string key, object obj)
        {
            // The serialized object replaces whatever string was stored under key.
            session.SetString(key, JsonHelper.JsonSerialize(obj, false, false, false, null));
        }
    }
}
