/*
 * Extension methods Get and GetN that call Get and GetN on the record with the same field name.
 */
namespace Kit.Helpers.Postgres;

public static class SqlHelperExtensions
{
    public static TValue Get<TValue>(this IDataRecordSpecified record, string fieldName) => record.Get<TValue>(fieldName);

    public static TValue GetN<TValue>(this IDataRecordSpecified record, string fieldName) => record.GetN<TValue>(fieldName);
}
