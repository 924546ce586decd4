/*
 * Fluent builder for one database command. PrepareExecute starts it from a connection string and
 * SQL text, the Add and As methods record parameters and settings, and an Execute method packs
 * them into a RequestParams and passes it to the helper for the connection's engine. Settings are
 * plain fields, so the builder calls can come in any order before execution. The generic subclass
 * adds row converters and select calls, and re-declares each builder method so chains keep the
 * typed interface.
 */
using NpgsqlTypes;

namespace Kit.Helpers
{
    public class SqlHelperFluent : ISqlHelperFluent
    {
        protected readonly IConnectionString _connectionString;
        protected readonly string _sqlText;
        protected bool _isStoredProcedure;
        protected bool _isOutputParameter;
        protected bool _withStrictSyntax;
        protected List<CustomType> _customTypes;

        /// <summary>
        /// An ordered list, not a dictionary: names are not checked, and adding the same name twice
        /// sends it twice.
        /// </summary>
        protected List<KeyValuePair<string, object>> _parameters;

        public SqlHelperFluent(IConnectionString connectionString, string sqlText)
        {
            this._connectionString = connectionString;
            this._sqlText = sqlText;
            // A new builder treats the text as a stored procedure name until AsSqlText is called.
            this._isStoredProcedure = true;
            this._isOutputParameter = false;
            this._withStrictSyntax = false;
            this._customTypes = new();
            this._parameters = new List<KeyValuePair<string, object>>();
        }

        /// <summary>
        /// Picks the Postgres or SQLite helper singleton from the connection's Type. Any other type
        /// throws NotImplementedException at execution, not while building.
        /// </summary>
        protected ISqlHelper GetSqlHelper()
        {
            switch (this._connectionString.Type)
            {
                case ConnectionStringType.Postgres:
                    return Kit.Helpers.Postgres.SqlHelper.Instance;
                case ConnectionStringType.SQLite:
                    return Kit.Helpers.SQLite.SqlHelper.Instance;
                default:
                    throw new NotImplementedException();
            }
        }

        public ISqlHelperFluent AddCustomType(string name, Type type)
        {
            // A null type is skipped silently, while the generic overload below always adds.
            if (type != null)
            {
                this._customTypes.Add(new CustomType(name, type));
            }

            return this;
        }

        public ISqlHelperFluent AddCustomType<TType>(string name)
        {
            this._customTypes.Add(new CustomType(name, typeof(TType)));

            return this;
        }

        /// <summary>
        /// Filters are optional: a null value leaves the parameter out entirely, so the SQL must
        /// cope with its absence.
        /// </summary>
        public ISqlHelperFluent AddFilter(string name, object value)
        {
            if (value != null)
            {
                this._parameters.Add(new KeyValuePair<string, object>(name, value));
            }

            return this;
        }

        /// <summary>
        /// Chosen over the object overload for string arguments. A value that IsNullOrEmpty reports
        /// as empty is left out.
        /// </summary>
        public ISqlHelperFluent AddFilter(string name, string value)
        {
            if (!value.IsNullOrEmpty())
            {
                this._parameters.Add(new KeyValuePair<string, object>(name, value));
            }

            return this;
        }

        /// <summary>
        /// For any string argument, even a literal null, the string overload below is chosen
        /// instead, because string is more specific than object.
        /// </summary>
        public ISqlHelperFluent AddParameter(string name, object value)
        {
            this._parameters.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public ISqlHelperFluent AddParameter(string name, string value)
        {
            // A null string is sent as the empty string, not as database NULL. For example,
            // AddParameter("name", null) sends "".
            this._parameters.Add(new KeyValuePair<string, object>(name, value ?? string.Empty));
            return this;
        }

        public ISqlHelperFluent AddParameterNullable(string name, object value)
        {
            // Null becomes DBNull.Value, so the database receives NULL.
            this._parameters.Add(new KeyValuePair<string, object>(name, value ?? DBNull.Value));
            return this;
        }

        public ISqlHelperFluent AddParameterIfNotNull(string name, object value)
        {
            if (value != null)
            {
                this._parameters.Add(new KeyValuePair<string, object>(name, value));
            }

            return this;
        }

        public ISqlHelperFluent AddOutputParameter(string name, object value)
        {
            // The value is wrapped in OutputValue so the engine helper can tell it apart from an
            // input, and null becomes DBNull.Value.
            this._parameters.Add(new KeyValuePair<string, object>(name, new OutputValue() { Value = value ?? DBNull.Value }));

            return this;
        }

        public ISqlHelperFluent AddParameters(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            // Pairs are added as given, with no null filtering, unlike AddFilters.
            this._parameters.AddRange(parameters);

            return this;
        }

        public ISqlHelperFluent AddFilters(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            // Pairs whose Value is null are dropped, and the rest keep their order.
            this._parameters.AddRange(parameters.Where(x => x.Value != null));

            return this;
        }

        public ISqlHelperFluent AsStoredProcedure()
        {
            this._isStoredProcedure = true;

            return this;
        }

        public ISqlHelperFluent AsSqlText()
        {
            this._isStoredProcedure = false;

            return this;
        }

        public ISqlHelperFluent WithStrictSyntax()
        {
            this._withStrictSyntax = true;

            return this;
        }

        /// <summary>
        /// The request shares the builder's own lists rather than copies of them.
        /// </summary>
        private RequestParams BuildParams()
            => new RequestParams
            {
                ConnectionString = _connectionString,
                CommandText = _sqlText,
                IsStoredProcedure = _isStoredProcedure,
                WithStrictSyntax = _withStrictSyntax,
                Parameters = _parameters,
                CustomTypes = _customTypes
            };

        /// <summary>
        /// A fresh request is built on each call, so one builder can be executed again with the
        /// same settings.
        /// </summary>
        public void ExecuteNonQuery()
        {
            GetSqlHelper().ExecuteNonQuery(BuildParams());
        }

        public TResult ExecuteScalar<TResult>()
        {
            return GetSqlHelper().ExecuteScalar<TResult>(BuildParams());
        }
    }

    /// <summary>
    /// Select-capable builder for rows of TEntity.
    /// </summary>
    public class SqlHelperFluent<TEntity> : SqlHelperFluent, ISqlHelperFluent<TEntity>
    {
        protected List<Action<IDataRecordSpecified, IList<TEntity>>> _converters;
        public SqlHelperFluent(IConnectionString connectionString, string sqlText) : base(connectionString, sqlText)
        {
            this._converters = new List<Action<IDataRecordSpecified, IList<TEntity>>>();
        }

        /// <summary>
        /// Each method hides the base version with new, calls it for the work and returns this as
        /// ISqlHelperFluent&lt;TEntity&gt;, so a chain such as AddParameter(...).AddConverter(...)
        /// still compiles. Calls made through a base-typed reference reach the base versions, which
        /// record the same state.
        /// </summary>
        public new ISqlHelperFluent<TEntity> AddCustomType(string name, Type type)
        {
            base.AddCustomType(name, type);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddCustomType<TType>(string name)
        {
            base.AddCustomType<TType>(name);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddFilter(string name, object value)
        {

            base.AddFilter(name, value);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddFilter(string name, string value)
        {
            base.AddFilter(name, value);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddParameter(string name, object value)
        {
            base.AddParameter(name, value);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddParameter(string name, string value)
        {
            base.AddParameter(name, value);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddParameterNullable(string name, object value)
        {
            base.AddParameterNullable(name, value);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddParameterIfNotNull(string name, object value)
        {
            base.AddParameterIfNotNull(name, value);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddOutputParameter(string name, object value)
        {
            base.AddOutputParameter(name, value);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddParameters(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            base.AddParameters(parameters);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AddFilters(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            base.AddFilters(parameters);

            return this;
        }

        public new ISqlHelperFluent<TEntity> AsStoredProcedure()
        {
            base.AsStoredProcedure();
            return this;
        }

        public new ISqlHelperFluent<TEntity> AsSqlText()
        {
            base.AsSqlText();
            return this;
        }

        public new ISqlHelperFluent<TEntity> WithStrictSyntax()
        {
            base.WithStrictSyntax();
            return this;
        }

        /// <summary>
        /// Carries the same fields as the base request plus the converters. The base BuildParams is
        /// private, so the select calls use this separate method.
        /// </summary>
        private RequestParamsSelect<TEntity> BuildParams()
           => new RequestParamsSelect<TEntity>
           {
               ConnectionString = _connectionString,
               CommandText = _sqlText,
               IsStoredProcedure = _isStoredProcedure,
               WithStrictSyntax = _withStrictSyntax,
               Parameters = _parameters,
               CustomTypes = _customTypes,
               Converters = _converters
           };

        /// <summary>
        /// Converters are kept in order and passed on as one list; add them before calling an
        /// Execute method.
        /// </summary>
        public ISqlHelperFluent<TEntity> AddConverter(Action<IDataRecordSpecified, IList<TEntity>> converter)
        {
            this._converters.Add(converter);
            return this;
        }

        /// <summary>
        /// The three select calls differ only in which helper method receives the request: a plain
        /// list, a list with page metadata, or a list with offer metadata.
        /// </summary>
        public IEnumerable<TEntity> ExecuteSelectMany()
        {
            return GetSqlHelper().ExecuteSelectMany(BuildParams());
        }

        public IEnumerableWithPage<TEntity> ExecuteSelectManyWithPage()
        {
            return GetSqlHelper().ExecuteSelectManyWithPage(BuildParams());
        }

        public IEnumerableWithOffer<TEntity> ExecuteSelectManyWithOffer()
        {
            return GetSqlHelper().ExecuteSelectManyWithOffer(BuildParams());
        }
    }

    public static class SqLiteHelperFluentExtentions
    {
        /// <summary>
        /// Entry points for the fluent builder; nothing touches the database until an Execute
        /// method runs.
        /// </summary>
        public static ISqlHelperFluent PrepareExecute(this IConnectionString connectionString, string sqlText)
        {
            return new SqlHelperFluent(connectionString, sqlText);
        }

        public static ISqlHelperFluent<TEntity> PrepareExecute<TEntity>(this IConnectionString connectionString, string sqlText)
        {
            return new SqlHelperFluent<TEntity>(connectionString, sqlText);
        }
    }
}
