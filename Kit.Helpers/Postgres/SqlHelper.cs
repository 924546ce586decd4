/*
 * Turns a RequestParams description into an Npgsql command and runs it on a new connection that
 * each public method opens and disposes. CreateCommand snake-cases the command name and the
 * parameter names, wraps stored procedures in a select with named arguments, and binds the values;
 * AppendTypes then maps composite types once the connection is open. Select calls run inside a
 * transaction. When the first column is a refcursor, the cursor names are read first and each
 * cursor is fetched into its own converter; otherwise the converters consume consecutive result
 * sets. Paged and offer variants expect one extra result after those of the converters.
 */
using Kit.Helpers.Log;
using Npgsql;
using Npgsql.NameTranslation;
using System.Data;
using System.Text;

namespace Kit.Helpers.Postgres;

/// <summary>
/// Класс предназначен для реализации подключения к БД через параметры или
/// строку параметров подключения
/// </summary>
public class SqlHelper
    : ISqlHelper
{
    /// <summary>
    /// Shared by parameter names, command and type names, and the DataRecordSpecified readers, so
    /// all of them use the same snake_case mapping.
    /// </summary>
    public INpgsqlNameTranslator Translator { get; } = new NpgsqlSnakeCaseNameTranslator();

    /// <summary>
    /// ctor
    /// </summary>
    private SqlHelper()
    {
        //noop
    }

    #region private methods

    private IEnumerable<KeyValuePair<string, object>> UpdateParamNames(IEnumerable<KeyValuePair<string, object>> @params)
    {
        List<KeyValuePair<string, object>> result = new List<KeyValuePair<string, object>>();
        if (@params.IsNullOrEmpty()) return result;
        @params.ForEach(param =>
                        {
                            string key = "_" + Translator.TranslateMemberName(param.Key.Remove(" ").Trim("@_".ToCharArray()));
                            result.Add(new KeyValuePair<string, object>(key, param.Value));
                        });

        return result;
    }

    /// <summary>
    /// Produces the named-argument list for a function call, e.g. keys _a and _b give "_a =&gt;
    /// :_a, _b =&gt; :_b". Empty input gives an empty string, so the call becomes name().
    /// </summary>
    private string GenerateParamsForQuery(IEnumerable<KeyValuePair<string, object>> @params)
    {
        StringBuilder sb = new StringBuilder();
        if (!@params.IsNullOrEmpty())
        {
            for (int i = 0; i < @params.Count(); ++i)
            {
                string param = @params.ElementAt(i).Key;
                sb.Append(param).Append(" => ").Append(":").Append(param);

                if (i < @params.Count() - 1)
                {
                    sb.Append(", ");
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// In strict mode the name is used verbatim. Otherwise square brackets are dropped and each
    /// dot-separated part is snake-cased, e.g. "[Sales].[GetUsers]" becomes "sales.get_users".
    /// </summary>
    private string TranslateName(string name, bool withStrictSyntax)
    {
        if (withStrictSyntax)
        {
            return name;
        }

        return name.Remove("[").Remove("]").Split('.').Select(x => Translator.TranslateMemberName(x)).Join(".");
    }

    /// <summary>
    /// Maps each custom composite type on the command's connection under its translated name. Every
    /// caller invokes this after Open.
    /// </summary>
    private NpgsqlCommand AppendTypes(NpgsqlCommand command, RequestParams requestParams)
    {
        requestParams.CustomTypes?.ForEach(x =>
                                           {
                                               command.Connection?.TypeMapper.MapComposite(x.Type, TranslateName(x.Name, requestParams.WithStrictSyntax), Translator);
                                           });

        return command;
    }

    ///методы которые может использовать нижний слой, для подключения к БД и работы с ней
    private NpgsqlCommand CreateCommand(RequestParams requestParams)
    {
        // The command text goes through the same translation as type names, so a procedure name is
        // snake-cased unless strict syntax is requested.
        string sqlCommand = TranslateName(requestParams.CommandText, requestParams.WithStrictSyntax);
        IEnumerable<KeyValuePair<string, object>> parameters = UpdateParamNames(requestParams.Parameters);

        // These checks throw before any connection object is created.
        if (String.IsNullOrEmpty(requestParams.ConnectionString.Value)) throw new ArgumentNullException("connectionString");
        if (string.IsNullOrEmpty(sqlCommand)) throw new ArgumentNullException("sql");

        var sqlConnection = new NpgsqlConnection(requestParams.ConnectionString.Value);
        var command = sqlConnection.CreateCommand();
        // The command timeout reuses the connection timeout value taken from the connection
        // string.
        command.CommandTimeout = sqlConnection.ConnectionTimeout;

        if (requestParams.IsStoredProcedure)
        {
            // Example: procedure get_users with key _id gives "select * from get_users(_id =>
            // :_id);". Procedures are therefore called as functions, and their rows or cursor
            // names come back as an ordinary result.
            sqlCommand = $"select * from {sqlCommand}({GenerateParamsForQuery(parameters)});";
        }

        command.CommandType = CommandType.Text;
        command.CommandText = sqlCommand;

        if (parameters != null && parameters.Any())
        {
            foreach (KeyValuePair<string, object> param in parameters)
            {
                // Keys are already normalized by UpdateParamNames. Each key must match the :name
                // placeholder in the generated text.
                string key = param.Key.Remove("@").Remove(" ").ToLower();
                if (param.Value is Guid)
                {
                    command.Parameters.AddWithValue(key.ToLower(), param.Value ?? Guid.Empty);
                }
                else
                {
                    // Null values are sent as DBNull so that every placeholder still has a
                    // parameter.
                    command.Parameters.AddWithValue(key.ToLower(), param.Value ?? DBNull.Value);
                }
            }
        }

        // The connection is returned unopened inside the command, and the caller owns and disposes
        // it.
        return command;
    }

    public void ExecuteNonQuery(RequestParams requestParams)
    {
        NpgsqlCommand command = CreateCommand(requestParams);
        using (NpgsqlConnection connection = command.Connection)
        {
            connection.Open();
            AppendTypes(command, requestParams);
            command.ExecuteNonQuery();
            connection.Close();
        }
    }

    public object ExecuteScalar(RequestParams requestParams)
    {
        object result;
        NpgsqlCommand command = CreateCommand(requestParams);
        using (NpgsqlConnection connection = command.Connection)
        {
            connection.Open();
            AppendTypes(command, requestParams);
            result = command.ExecuteScalar();
            connection.Close();
        }

        return result;
    }

    public TResult ExecuteScalar<TResult>(RequestParams requestParams)
    {
        object result;
        NpgsqlCommand command = CreateCommand(requestParams);
        using (NpgsqlConnection connection = command.Connection)
        {
            connection.Open();
            AppendTypes(command, requestParams);
            result = command.ExecuteScalar();
            connection.Close();
        }

        // Plain cast of the boxed result: a null or DBNull result, or a different boxed type such
        // as a bigint read as int, throws here.
        return (TResult)result;
    }


    private IEnumerable<TEntity> ExecuteSelectMany<TEntity>(SelectType extraSelectType, RequestParamsSelect<TEntity> requestParams)
    {

        // At least one converter is required, and each converter handles one result set or one
        // cursor, in order.
        if (requestParams.Converters == null || requestParams.Converters.Count() < 1) throw new ArgumentNullException("converters");

        NpgsqlCommand command = CreateCommand(requestParams);
        command.CommandTimeout = command.Connection.ConnectionTimeout;

        // The list type comes from the select type. The paged and offer wrappers cast it back, so
        // for those types CreateList must return ListWithPage or ListWithOffer.
        IList<TEntity> selectResult = extraSelectType.CreateList<TEntity>();

        using (NpgsqlConnection connection = command.Connection)
        {
            connection.Open();
            AppendTypes(command, requestParams);

            // Refcursors stay open only inside a transaction, so the first reader and all later
            // fetches run within it, before the commit.
            using (var trx = connection.BeginTransaction())
            {
                using (IDataReader reader = command.ExecuteReader())
                {
                    //If the first value is refcursor
                    string firstColumnType = reader.GetDataTypeName(0);

                    // A function that returns refcursors yields rows of cursor names instead of
                    // data.
                    if (firstColumnType == "refcursor")
                    {
                        ProcessForCursors(reader, command, requestParams.Converters, selectResult, extraSelectType);
                    }
                    else
                    {
                        ProcessForSimple(reader, requestParams.Converters, selectResult, extraSelectType);
                    }
                }
                trx.Commit();
            }
        }

        return selectResult;
    }

    /// <summary>
    /// Converter i consumes every row of result set i, then NextResult moves to the next set.
    /// Whatever follows the last converter's set goes to ProcessExtraSelect.
    /// </summary>
    private void ProcessForSimple<TEntity>(IDataReader reader, IEnumerable<Action<IDataRecordSpecified, IList<TEntity>>> converters, IList<TEntity> selectResult, SelectType extraSelectType = SelectType.Default)
    {
        IDataRecordSpecified iDataRecordSpecified = new DataRecordSpecified(reader, Translator);
        foreach (var converter in converters)
        {
            while (reader.Read())
            {
                converter.Invoke(iDataRecordSpecified, selectResult);
            }

            reader.NextResult();
        }

        reader.ProcessExtraSelect(Translator, selectResult, extraSelectType);
    }

    /// <summary>
    /// Paged and offer selects need one more cursor than there are converters, e.g. two converters
    /// with SelectType.Page need at least three cursors. Surplus cursors are allowed.
    /// </summary>
    private void CheckCursorCount(int cursorCount, int converterCount, SelectType extraSelectType)
    {
        switch (extraSelectType)
        {
            case SelectType.Page:
            case SelectType.Offer:
                {
                    Check.IsTrue(cursorCount >= converterCount + 1, "Количество конвертеров больше количества возвращаемых курсоров");
                    break;
                }
            default:
                {
                    Check.IsTrue(cursorCount >= converterCount, "Количество конвертеров больше количества возвращаемых курсоров");
                    break;
                }
        }
    }

    private void ProcessForCursors<TEntity>(IDataReader readerFirst, NpgsqlCommand command, IEnumerable<Action<IDataRecordSpecified, IList<TEntity>>> converters, IList<TEntity> selectResult, SelectType extraSelectType = SelectType.Default)
    {
        List<string> cursorList = new List<string>();

        // Each row holds one cursor name in the first column. The reader is closed before fetching
        // because the connection runs only one reader at a time.
        while (readerFirst.Read())
        {
            cursorList.Add(readerFirst[0].ToString());
        }

        readerFirst.Close();
        CheckCursorCount(cursorList.Count, converters.Count(), extraSelectType);

        for (int i = 0; i < converters.Count(); ++i)
        {
            // Cursor i is paired with converter i by position. The name is quoted so that
            // mixed-case cursor names match.
            command.CommandText = "fetch all in \"" + cursorList[i] + "\"";
            command.CommandType = CommandType.Text;

            using (NpgsqlDataReader cursorReader = command.ExecuteReader())
            {
                IDataRecordSpecified iDataRecordSpecified = new DataRecordSpecified(cursorReader, Translator);

                while (cursorReader.Read())
                {
                    converters.ElementAt(i).Invoke(iDataRecordSpecified, selectResult);
                }
            }
        }

        if (extraSelectType != SelectType.Default)
        {
            // The extra result always comes from the last cursor, e.g. with four cursors and two
            // converters it is the fourth.
            command.CommandText = "fetch all in \"" + cursorList.Last() + "\"";
            command.CommandType = CommandType.Text;

            using NpgsqlDataReader cursorReader = command.ExecuteReader();
            cursorReader.ProcessExtraSelect(Translator, selectResult, extraSelectType);
        }
    }
    #endregion
    #region public methods

    /// <summary>
    /// All three public selects share one path and differ only in the SelectType passed.
    /// </summary>
    public IEnumerable<TEntity> ExecuteSelectMany<TEntity>(RequestParamsSelect<TEntity> requestParams) => ExecuteSelectMany(SelectType.Default, requestParams);

    public IEnumerableWithPage<TEntity> ExecuteSelectManyWithPage<TEntity>(RequestParamsSelect<TEntity> requestParams) => (ListWithPage<TEntity>)ExecuteSelectMany(SelectType.Page, requestParams);

    public IEnumerableWithOffer<TEntity> ExecuteSelectManyWithOffer<TEntity>(RequestParamsSelect<TEntity> requestParams) => (ListWithOffer<TEntity>)ExecuteSelectMany(SelectType.Offer, requestParams);

    #endregion

    /// <summary>
    /// The only instance, since the constructor is private.
    /// </summary>
    public static SqlHelper Instance { get; } = new SqlHelper();
}
