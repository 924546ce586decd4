/*
 * Reads typed values from data records by member name and fills paging metadata from a trailing
 * result set. DataRecordSpecified pairs a reader with an Npgsql name translator, and every lookup
 * first passes the requested name through that translator. Get throws on database NULL, while GetN
 * returns the type's default. CreateList and ProcessExtraSelect work as a pair: the list type
 * chosen for a SelectType is the one the metadata pass later casts to.
 */
using Npgsql;
using System.Data;

namespace Kit.Helpers;

internal class DataRecordSpecified : IDataRecordSpecified
{
    public IDataRecord Src { get; }
    public INpgsqlNameTranslator NameTranslator { get; }

    /// <summary>
    /// A plain cast, so a boxed value unboxes only to its exact type. For example, a bigint column
    /// holds a long, and Get&lt;int&gt; on it throws InvalidCastException. Subclasses can override
    /// this to convert instead.
    /// </summary>
    public virtual TValue Convert<TValue>(object value)
    {
        return (TValue)value;
    }

    public DataRecordSpecified(IDataReader dataReader, INpgsqlNameTranslator nameTranslator)
    {
        this.Src = dataReader;
        this.NameTranslator = nameTranslator;
    }
}
public static class SqlHelperExtensions
{
    public static bool HasColumn(this IDataRecordSpecified reader, string name)
    {
        // Both the requested name and each column name are translated and lower-cased before
        // comparing, so the match ignores case. Columns are scanned one by one.
        var translatedName = reader.NameTranslator.TranslateMemberName(name).ToLower();
        for (int i = 0; i < reader.Src.FieldCount; i++)
        {
            var translatedSrcName = reader.NameTranslator.TranslateMemberName(reader.Src.GetName(i)).ToLower();
            if (translatedSrcName == translatedName) return true;
        }
        return false;
    }

    private static string GetTranslatedName(this IDataRecordSpecified record, string fieldName) => record.NameTranslator.TranslateMemberName(fieldName);
    private static TValue TryGet<TValue>(this IDataRecordSpecified record, string fieldName, bool isStrict)
    {
        fieldName = record.GetTranslatedName(fieldName);
        // The record is indexed with the translated name, not the one the caller passed.
        var val = record.Src[fieldName];
        if (val == DBNull.Value)
        {
            // Strict reads through Get throw on NULL. Non-strict reads through GetN return
            // default, for example 0 for int and null for string.
            if (isStrict)
                throw new InvalidCastException($"{fieldName} {typeof(System.DBNull).FullName} нельзя привести к {typeof(TValue).FullName}");
            else
                return default(TValue)!;
        }

        try
        {
            return record.Convert<TValue>(val);
        }
        catch (InvalidCastException e)
        {
            // Rethrows with the field name and the source and target type names, keeping the first
            // exception as inner.
            throw new InvalidCastException($"{fieldName} {val.GetType().FullName} нельзя привести к {typeof(TValue).FullName}", e);
        }
    }

    public static TValue Get<TValue>(this IDataRecordSpecified record, string fieldName) => record.TryGet<TValue>(fieldName, true);

    public static TValue GetN<TValue>(this IDataRecordSpecified record, string fieldName) => record.TryGet<TValue>(fieldName, false);

    /// <summary>
    /// Page and Offer get list types that also carry metadata, and any other value gives a plain
    /// List.
    /// </summary>
    internal static IList<TEntity> CreateList<TEntity>(this SelectType extraSelectType) => extraSelectType switch
    {
        SelectType.Page => new ListWithPage<TEntity>(),
        SelectType.Offer => new ListWithOffer<TEntity>(),
        _ => new List<TEntity>()
    };

    /// <summary>
    /// Expects the reader positioned on the metadata result set. For Default it reads nothing.
    /// </summary>
    internal static void ProcessExtraSelect<TEntity>(this IDataReader reader, INpgsqlNameTranslator translator, IList<TEntity> selectResult, SelectType extraSelectType = SelectType.Default, IDataRecordSpecified? record = null)
    {

        // An engine whose values need converting (SQLite stores every integer as long) passes its
        // own record over the same reader.
        var dataReaderWithTranslator = record ?? new DataRecordSpecified(reader, translator);
        switch (extraSelectType)
        {
            case SelectType.Page:
                // The cast requires selectResult to come from CreateList with the same SelectType;
                // a plain List throws InvalidCastException here.
                var selectResultWithPage = (IEnumerableWithPage<TEntity>)selectResult;
                // Every row is read, and each present column overwrites the previous value, so
                // with several rows the last one wins. Absent columns leave their properties
                // unchanged.
                while (reader.Read())
                {

                    if (dataReaderWithTranslator.HasColumn("FilteredRows"))
                    {
                        selectResultWithPage.FilteredRows = dataReaderWithTranslator.Get<int>("filteredRows");
                    }

                    if (dataReaderWithTranslator.HasColumn("TotalRows"))
                    {
                        selectResultWithPage.TotalRows = dataReaderWithTranslator.Get<int>("totalRows");
                    }

                    if (dataReaderWithTranslator.HasColumn("PageNo"))
                        selectResultWithPage.PageNo = dataReaderWithTranslator.Get<int>("pageNo");

                    if (dataReaderWithTranslator.HasColumn("PageSize"))
                        selectResultWithPage.PageSize = dataReaderWithTranslator.Get<int>("pageSize");

                    if (dataReaderWithTranslator.HasColumn("Sort"))
                        selectResultWithPage.Sort = dataReaderWithTranslator.Get<string>("sort");

                    if (dataReaderWithTranslator.HasColumn("Dir"))
                        selectResultWithPage.Dir = dataReaderWithTranslator.Get<string>("dir");
                }
                break;
            case SelectType.Offer:
                var selectResultWithOffer = (IEnumerableWithOffer<TEntity>)selectResult;

                while (reader.Read())
                {
                    if (dataReaderWithTranslator.HasColumn("FilteredRows"))
                        selectResultWithOffer.FilteredRows = dataReaderWithTranslator.Get<int>("FilteredRows");

                    if (dataReaderWithTranslator.HasColumn("TotalRows"))
                        selectResultWithOffer.TotalRows = dataReaderWithTranslator.Get<int>("TotalRows");

                    if (dataReaderWithTranslator.HasColumn("Start"))
                        selectResultWithOffer.Start = dataReaderWithTranslator.Get<int>("Start");

                    if (dataReaderWithTranslator.HasColumn("Length"))
                        selectResultWithOffer.Lenght = dataReaderWithTranslator.Get<int>("Length");

                    if (dataReaderWithTranslator.HasColumn("Sort"))
                        selectResultWithOffer.Sort = dataReaderWithTranslator.Get<string>("Sort");

                    if (dataReaderWithTranslator.HasColumn("Dir"))
                        selectResultWithOffer.Dir = dataReaderWithTranslator.Get<string>("Dir");
                }
                break;
            case SelectType.Default:
                break;
        }
    }
}
