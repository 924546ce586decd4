/*
 * Extension methods Get and GetN that forward to Kit.Helpers.SqlHelperExtensions.Get and GetN with
 * the same field name.
 */
namespace Kit.Helpers.Postgres;

public static class SqlHelperExtensions
{
    public static TValue Get<TValue>(this IDataRecordSpecified record, string fieldName) => Kit.Helpers.SqlHelperExtensions.Get<TValue>(record, fieldName);

    public static TValue GetN<TValue>(this IDataRecordSpecified record, string fieldName) => Kit.Helpers.SqlHelperExtensions.GetN<TValue>(record, fieldName);
}
