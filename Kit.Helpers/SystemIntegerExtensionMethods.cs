/*
 * Integer helpers: Russian month names for the numbers 1 to 12, joining ints with a separator,
 * inclusive range checks and building a list from an index function. Both month methods throw
 * ArgumentOutOfRangeException outside 1 to 12. ToMonthName asks the ru-RU culture for the name,
 * while ToMonthNamea indexes its own array of genitive forms.
 */
using System.Globalization;

namespace Kit.Helpers;

/// <summary>
/// Набор методов расширения для <see cref="int"/>
/// </summary>
public static class SystemIntegerExtensionMethods {

    #region Public Methods

    /// <summary>
    /// Возвращает наименование месяца
    /// </summary>
    /// <param name="monthNo">Номер месяца.</param>
    /// <returns>Наименование месяца.</returns>
    public static string ToMonthName(this int monthNo) {
        if (monthNo < 1 || monthNo > 12) {
            throw new ArgumentOutOfRangeException("monthNo", monthNo, "monthNo must be one of 1..12");
        }
        var format = new CultureInfo("ru-RU").DateTimeFormat;
        // GetMonthName returns the nominative form, so 3 gives март where ToMonthNamea gives
        // марта.
        return format.GetMonthName(monthNo);
    }

    /// <summary>
    /// Возвращает наименование месяца
    /// </summary>
    /// <param name="monthNo">Номер месяца.</param>
    /// <returns>Наименование месяца.</returns>
    public static string ToMonthNamea(this int monthNo) {
        if (monthNo < 1 || monthNo > 12) {
            throw new ArgumentOutOfRangeException("monthNo", monthNo, "monthNo must be one of 1..12");
        }
        string[] months = { "января", "февраля", "марта", "апреля", "мая", "июня", "июля", "августа", "сентября", "октября", "ноября", "декабря" };
        // Month numbers are 1-based, so monthNo - 1 indexes the array: 1 gives января and 12 gives
        // декабря.
        return months[monthNo - 1];
    }

    #endregion Public Methods




    /// <summary>
    /// Объединяет строки вида <see cref="int.ToString"> объектов.
    /// </summary>
    /// <param name="array">Массив значений.</param>
    /// <param name="separator">Разделитель.</param>
    /// <returns>Результат объединения.</returns>
    public static string Join(this IEnumerable<int> collection, string separator) {
        if (collection == null) return null;
        var array = collection.Select(x => x.ToString()).ToArray();
        // Goes through the string[] Join extension, which calls string.Join. A null sequence
        // yields null.
        return array.Join(separator);
    }



    /// <summary>
    /// Определяет, расположено ли значение в указанном диапазоне (с учетом границ диапазона).
    /// </summary>
    /// <param name="value">Коллекция.</param>
    /// <param name="rangeStart">Начало диапазона.</param>
    /// <param name="rangeEnd">Конец диапазона.</param>
    public static bool InRange(this int value, int rangeStart, int rangeEnd)
        => value >= rangeStart
        && value <= rangeEnd;



    /// <summary>
    /// Генерирует последовательность.
    /// </summary>
    /// <typeparam name="TEntity">Тип, которым должны поддерживаться делегат.</typeparam>
    /// <param name="count">Количество элементов, которое должно быть в результирующей коллекции.</param>
    /// <param name="func">Делегат функции, генерирующей каждое значение в последовательности.</param>
    /// <returns>Результирующая коллекция.</returns>
    public static IEnumerable<TEntity> Select<TEntity>(this int count, Func<int, TEntity> func) {
        List<TEntity> list = new List<TEntity>();
        // Runs func eagerly for indexes 0 to count-1, so 3.Select(i => i * i) returns [0, 1, 4]. A
        // zero or negative count gives an empty list.
        for (int i = 0; i < count; i++) {
            list.Add(func(i));
        }
        return list;
    }
}
