/*
 * Declares builder interfaces for a single database call. The caller chooses stored-procedure or
 * SQL text mode, registers custom types, and adds parameters and filters, one at a time or as
 * name/value pairs. It then ends the chain with an execute method. Each configuring method returns
 * the builder, so calls chain fluently. The non-generic builder runs commands and scalars. The
 * generic builder is bound to an entity type, adds a row converter and runs plain, paged or offset
 * selects.
 */
using Npgsql;
using Microsoft.Extensions.Logging;

namespace Kit.Helpers;

#region ISqlHelperFluent
public interface ISqlHelperFluent
{
    ISqlHelperFluent AsStoredProcedure();
    ISqlHelperFluent AsSqlText();
    ISqlHelperFluent WithStrictSyntax();

    ISqlHelperFluent AddCustomType(string name, Type type);
    ISqlHelperFluent AddCustomType<TType>(string name);

    ISqlHelperFluent AddFilter(string name, object value);
    ISqlHelperFluent AddFilter(string name, string value);
    ISqlHelperFluent AddParameter(string name, object value);
    ISqlHelperFluent AddParameter(string name, string value);
    public ISqlHelperFluent AddParameterNullable(string name, object value);
    ISqlHelperFluent AddParameterIfNotNull(string name, object value);
    ISqlHelperFluent AddOutputParameter(string name, object value);

    ISqlHelperFluent AddParameters(IEnumerable<KeyValuePair<string, object>> parameters);
    ISqlHelperFluent AddFilters(IEnumerable<KeyValuePair<string, object>> parameters);

    void ExecuteNonQuery();
    /// <summary>
    /// The caller chooses TResult; the generic builder has no scalar method, so scalar results come
    /// only through this interface.
    /// </summary>
    TResult ExecuteScalar<TResult>();
}
#endregion ISqlHelperFluent


#region ISqlHelperFluent<TEntity>
public interface ISqlHelperFluent<TEntity>
{
    ISqlHelperFluent<TEntity> AsStoredProcedure();
    ISqlHelperFluent<TEntity> AsSqlText();
    ISqlHelperFluent<TEntity> WithStrictSyntax();

    ISqlHelperFluent<TEntity> AddCustomType(string name, Type type);
    ISqlHelperFluent<TEntity> AddCustomType<TType>(string name);

    ISqlHelperFluent<TEntity> AddFilter(string name, object value);
    ISqlHelperFluent<TEntity> AddFilter(string name, string value);
    ISqlHelperFluent<TEntity> AddParameter(string name, object value);
    ISqlHelperFluent<TEntity> AddParameter(string name, string value);
    public ISqlHelperFluent<TEntity> AddParameterNullable(string name, object value);
    ISqlHelperFluent<TEntity> AddParameterIfNotNull(string name, object value);
    ISqlHelperFluent<TEntity> AddOutputParameter(string name, object value);

    ISqlHelperFluent<TEntity> AddParameters(IEnumerable<KeyValuePair<string, object>> parameters);
    ISqlHelperFluent<TEntity> AddFilters(IEnumerable<KeyValuePair<string, object>> parameters);
    /// <summary>
    /// The converter returns nothing and receives the output list, so it must add entities to that
    /// list itself; one record can yield any number of entities.
    /// </summary>
    ISqlHelperFluent<TEntity> AddConverter(Action<IDataRecordSpecified, IList<TEntity>> converter);

    IEnumerable<TEntity> ExecuteSelectMany();
    IEnumerableWithPage<TEntity> ExecuteSelectManyWithPage();
    IEnumerableWithOffer<TEntity> ExecuteSelectManyWithOffer();
}
#endregion ISqlHelperFluent<TEntity>
