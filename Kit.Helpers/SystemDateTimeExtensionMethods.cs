/*
 * Formatting and conversion helpers for DateTime values. They cover fixed day.month.year patterns,
 * nullable overloads that return an empty string for null and otherwise delegate to the
 * non-nullable method, JavaScript epoch milliseconds, conversion to and from UTC by time zone id,
 * week-of-year info and a month name built by string replacements. The shared ru-RU culture drives
 * GetInfoWeek and GetMonthNameRP. The other format calls use the thread's current culture for
 * separators and names.
 */
using System.Globalization;

namespace Kit.Helpers;

/// <summary>
/// Набор методов расширения для <see cref="DateTime"/>
/// </summary>
public static class SystemDateTimeExtensionMethods {

    #region Public Methods

    /// <summary>
    /// Представляет дату в формате dd.MM.yyyy.
    /// </summary>
    public static string ToStringDateRus(this DateTime dt) {
        return dt.ToString("dd.MM.yyyy");
    }

    /// <summary>
    /// Представляет дату и время в формате dd.MM.yyyy HH:mm
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static string ToStringDateTimeRus(this DateTime dt) {
        return dt.ToString("dd.MM.yyyy HH:mm");
    }

    /// <summary>
    /// Представляет время в формате HH:mm:ss
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static string ToStringTimeRus(this DateTime dt) {
        return dt.ToString("HH:mm:ss");
    }


    public static string ToStringDateRus(this DateTime? dt) {
        if (dt == null) return string.Empty;
        return ToStringDateRus((DateTime)dt);
    }

    public static string ToStringDateTimeRus(this DateTime? dt) {
        if (dt == null) return string.Empty;
        return ToStringDateTimeRus((DateTime)dt);
    }

    public static string ToStringTimeRus(this DateTime? dt) {
        if (dt == null) return string.Empty;
        return ToStringTimeRus((DateTime)dt);
    }


    /// <summary>
    /// Возвращает строковое представление месяца и года.
    /// </summary>
    /// <returns></returns>
    public static string GetStringMonthYear(this DateTime date) {
        // The standard "Y" format is the culture's year-month pattern, so the text depends on the
        // current culture.
        return date.ToString("Y");
    }

    public static DateTime GetClearTime(this DateTime date) {
        // Rebuilding from year, month and day drops the time of day and also resets Kind to
        // Unspecified.
        return new DateTime(date.Year, date.Month, date.Day);
    }

    #endregion Public Methods



    /// <summary>
    /// Shared ru-RU culture read by GetInfoWeek and GetMonthNameRP; it is created once when the
    /// type is initialized.
    /// </summary>
    private static CultureInfo cultureRu = new CultureInfo("ru-Ru");


    #region Для работы в JavaScript

    /// <summary>
    /// Ticks of the Unix epoch in UTC, the base for JavaScript millisecond timestamps.
    /// </summary>
    private static readonly long UnixEpochTicks =
        DateTime.UnixEpoch.Ticks;
    public static long ToJavaScriptMilliseconds(this DateTime dt) {
        // Converts to UTC first, then divides the 100-nanosecond tick difference by 10000 to get
        // milliseconds: one second after the epoch is 10,000,000 ticks and returns 1000. A value
        // of Kind Unspecified is treated as local by ToUniversalTime.
        return (dt.ToUniversalTime().Ticks - UnixEpochTicks) / TimeSpan.TicksPerMillisecond;
    }

    #endregion Для работы в JavaScript


    #region Работа с TimeZone

    public static DateTime GetUtcFromDateTime(this DateTime dt, string timezene) {
        TimeZoneInfo zone;
        try {
            zone = TimeZoneInfo.FindSystemTimeZoneById(timezene);
        } catch {
            // Any lookup failure, including an unknown or null id, falls back to the "Russian
            // Standard Time" zone.
            zone = TimeZoneInfo.FindSystemTimeZoneById("Russian Standard Time");
        }
        // dt is read as wall-clock time in zone. ConvertTimeToUtc throws ArgumentException when
        // dt.Kind is Local and zone is not the local zone.
        return TimeZoneInfo.ConvertTimeToUtc(dt, zone);
    }

    public static DateTime GetDateTimeFromUtc(this DateTime dt, string timezene) {
        TimeZoneInfo zone;
        try {
            zone = TimeZoneInfo.FindSystemTimeZoneById(timezene);
        } catch {
            zone = TimeZoneInfo.FindSystemTimeZoneById("Russian Standard Time");
        }
        // The input is taken as UTC, and the result is the wall-clock time in zone with Kind
        // Unspecified.
        return TimeZoneInfo.ConvertTimeFromUtc(dt, zone);
    }

    #endregion  Работа с TimeZone



    /// <summary>
    /// Преобразует DateTime в строку в указанном формате. Если null возвращает string.Empty.
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="format"></param>
    /// <returns></returns>
    public static string ToStringOrEmpty(this DateTime? dt, string format) {
        if (dt == null) return string.Empty;
        return dt.Value.ToString(format);
    }

    /// <summary>
    /// Преобразует DateTime в строку в формате dd.MM.yyyy. Если null возвращает string.Empty.
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static string ToStringOrEmpty(this DateTime? dt) {
        if (dt == null) return string.Empty;
        return dt.Value.ToString("dd.MM.yyyy");
    }



    /// <summary>
    /// Получает строку в формате dd.MM.yyyy.
    /// </summary>
    public static string ToShortDateStringRu(this DateTime value)
        => value.ToString("dd.MM.yyyy");

    /// <summary>
    /// Получает строку в формате yyyy.MM.dd.
    /// </summary>
    public static string ToShortDateStringUniversal(this DateTime value)
        => value.ToString("yyyy.MM.dd");

    /// <summary>
    /// Получает строку в формате dd.MM.yyyy HH:mm:ss.
    /// </summary>
    public static string ToStringDMYHMS(this DateTime value)
        => value.ToString("dd.MM.yyyy HH:mm:ss");



    /// <summary>
    /// Получает строку в формате dd.MM.yyyy.
    /// </summary>
    public static string ToShortDateStringRu(this DateTime? value)
        => value == null ? string.Empty : value.Value.ToShortDateStringRu();

    /// <summary>
    /// Получает строку в формате yyyy.MM.dd.
    /// </summary>
    public static string ToShortDateStringUniversal(this DateTime? value)
        => value == null ? string.Empty : value.Value.ToShortDateStringUniversal();

    /// <summary>
    /// Получает строку в формате dd.MM.yyyy HH:mm:ss.
    /// </summary>
    public static string ToStringDMYHMS(this DateTime? value)
        => value == null ? string.Empty : value.Value.ToStringDMYHMS();



    /// <summary>
    /// Возвращает информаию о недели, в которую входит передаваемое значение момента времени.
    /// </summary>
    /// <param name="value">Значение момента времени.</param>
    /// <returns></returns>
    public static WeekInfo GetInfoWeek(this DateTime? value)
        => value == null ? null : GetInfoWeek(value.Value);

    /// <summary>
    /// Возвращает информаию о недели, в которую входит передаваемое значение момента времени.
    /// </summary>
    /// <param name="value">Значение момента времени.</param>
    /// <returns></returns>
    public static WeekInfo GetInfoWeek(this DateTime value) {
        WeekInfo info = new WeekInfo();
        DateTimeFormatInfo dateTimeFormat = cultureRu.DateTimeFormat;
        Calendar calendar = dateTimeFormat.Calendar;
        // Weeks start on Monday, and week 1 is the first full week. Days before the year's first
        // Monday therefore get the last week number of the previous year.
        info.NumberOfYear = calendar.GetWeekOfYear(value, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);

        // StartDate steps back from the value's own day to the Monday of its week, with DayOfWeek
        // counting Sunday as 0: a Wednesday (3) moves back two days. EndDate lies seven days
        // later, on the Monday after the week.
        info.StartDate = value.Date.AddDays(-(((int)value.DayOfWeek + 6) % 7));
        info.EndDate = info.StartDate.AddDays(7);

        return info;
    }



    /// <summary>
    /// Отдает имя месяца в родительном падеже. Актуально для ОС отличной от русского
    /// </summary>
    public static string GetMonthNameRP(this DateTime dt) {
        // MMMM - "января", "февраля",... ЯнваЯ, ФевраЯ
        return dt
            .ToString("MMMMMMMMMMM", cultureRu)
            .Replace("т", "та")
            .Replace("тая", "тя")
            .Replace("й", "я")
            .Replace("ь", "я");
    }

}
