/*
 * Runs SQL against SQLite database files, either as given or as a stored routine whose declaration
 * and text are read from a procedures table. Each public call goes through ExecuteOnConnect, which
 * takes a lock keyed by the connection string and opens or reuses a connection. CreateCommand then
 * normalises the command text and parameter names to snake case, resolves and validates a stored
 * routine if one is requested, and binds the parameters. The caller's delegate runs the command:
 * non-query, scalar, or a reader whose result sets are mapped into lists by converters.
 */
using Microsoft.Data.Sqlite;

using Npgsql;
using Npgsql.NameTranslation;

using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Kit.Helpers.SQLite {

    public class SqlHelper : ISqlHelper
        {
        /// <summary>
        /// Keyed lock shared by every call on the singleton, so commands against the same database
        /// file never run at the same time, while different files can still run in parallel.
        /// </summary>
        private readonly ILockService<string> _lockService = new LockService<string>();

        /// <summary>
        /// Only instance, since the constructor is private; every caller shares the lock service
        /// and translator.
        /// </summary>
        public static SqlHelper Instance { get; } = new SqlHelper();

        /// <summary>
        /// Snake-case translator used for parameter names, command text and result column mapping.
        /// For example, "GetUsers" becomes "get_users".
        /// </summary>
        public INpgsqlNameTranslator Translator { get; } = new NpgsqlSnakeCaseNameTranslator();

        /// <summary>
        /// Body of the SQL function str_to_int_json_arr, registered on every command's connection.
        /// It splits the input on the delimiter, or on "," when the delimiter is blank. Entries
        /// that do not parse as int become 0, and the hash set drops repeats, so "3, x,3" gives {3,
        /// 0}. Blank input gives an empty list; either result is returned through ToJSON.
        /// </summary>
        private Func<string, string, string> _funcStrToIntJsonArr = delegate (string input, string delimiter)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return new List<int>().ToJSON();
            }
            else
            {
                if (string.IsNullOrWhiteSpace(delimiter))
                {
                    delimiter = ",";
                }

                var ret = input.Split(delimiter, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                               .Select(x => (int.TryParse(x.Trim(), out var num) ? num : 0))
                               .ToHashSet();

                return ret.ToJSON();
            }
        };

        private SqlHelper()
            {
            }

        private List<KeyValuePair<string, object>> UpdateParamNames(RequestParams requestParams)
            {
            var result = new List<KeyValuePair<string, object>>();
            if (requestParams.Parameters.IsNullOrEmpty()) return result;

            requestParams.Parameters.ForEach(param => {
                var name = ":" + (requestParams.WithStrictSyntax ? param.Key : Translator.TranslateMemberName(param.Key.Remove(" ").Trim('@', '_')));

                result.Add(new KeyValuePair<string, object>(name, param.Value));

                });

            return result;
            }

        /// <summary>
        /// Opens the connection before returning it; the caller owns it and must dispose it.
        /// </summary>
        private SqliteConnection CreateConnection(IConnectionString fileName)
            {
            SqliteConnection sqlCon = new SqliteConnection(fileName.Value.CreateSQLiteConnectionString());

            sqlCon.Open();
            return sqlCon;
            }

        /// <summary>
        /// Checks a stored routine's declaration against its text and the sent parameters, then
        /// adds any missing optional parameters to parametersUpdated. The caller binds that mutated
        /// list afterwards. Sent parameters that are not declared are not rejected here.
        /// </summary>
        private void ValidateAndCompleteParams(string procedureName, string procedureParams, string procedureText, List<KeyValuePair<string, object>> parametersUpdated)
            {
            var errors = new List<string>();
            var paramRegex = @"(:\w+)";
            // Every ":name" token the routine text uses, lowercased and without repeats; each must
            // match a declaration further down.
            var procParamList = Regex.Matches(procedureText, paramRegex).Select(x => x.Value.ToLower()).Distinct().ToList();
            var paramParsedList = new List<SQLiteProcedureParam>();

            // Each comma-separated declaration is tried against three patterns in order. The "=
            // null" or "default null" pattern comes before the general default pattern, so a null
            // default marks the parameter optional with no default instead of capturing the text
            // "null" as its value. An empty declaration list gives no entries, and the first
            // pattern's type stops at "=", so ":a integer=5" is left to the default pattern.
            procedureParams.Split(",", StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ForEach(x =>
            {
                var rex1 = new Regex(@"^(:\w+)\s+([^\s=]+)$");
                var rex2 = new Regex(@"^(:\w+)\s+(\S+)(?i:\s*=\s*|\s+default\s+)(?i:null)$");
                var rex3 = new Regex(@"^(:\w+)\s+(\S+)(?i:\s*=\s*|\s+default\s+)(.*)");
                Match match = null;

                var par = new SQLiteProcedureParam();
                
                if ((match = rex1.Match(x)).Success) // não opcional
                {
                    par.Name = match.Groups[1].Value;
                    par.Type = match.Groups[2].Value;
                    par.IsOptional = false;
                    par.HasDefault = false;
                    par.DefaultValue = string.Empty;
                }
                else if ((match = rex2.Match(x)).Success) // opcional sem valor default
                {
                    par.Name = match.Groups[1].Value;
                    par.Type = match.Groups[2].Value;
                    par.IsOptional = true;
                    par.HasDefault = false;
                    par.DefaultValue = string.Empty;
                }
                else if ((match = rex3.Match(x)).Success) // opcional com valor default
                {
                    par.Name = match.Groups[1].Value;
                    par.Type = match.Groups[2].Value;
                    par.IsOptional = true;
                    par.HasDefault = true;
                    par.DefaultValue = match.Groups[3].Value;
                }
                else
                {
                    // A malformed declaration is recorded and skipped, so every problem is
                    // collected and reported together before anything is thrown.
                    errors.Add("Invalid parameter: " + x);
                    return;
                }

                // parser
                par.Name = par.Name.ToLower();
                
                try
                {
                    par.TypeParsed = par.Type.ParseToEnum<SqliteType>(true);
                }
                catch
                {
                    errors.Add($"parameter '{par.Name}': invalid type ({par.Type})");
                    return;
                }

                try
                {
                    if (par.HasDefault)
                    {
                        switch (par.TypeParsed)
                        {
                            case SqliteType.Integer:
                                par.DefaultValueParsed = int.Parse(par.DefaultValue);
                                break;

                            case SqliteType.Real:
                                par.DefaultValueParsed = double.Parse(par.DefaultValue, System.Globalization.CultureInfo.InvariantCulture);
                                break;

                            case SqliteType.Text:
                                // A text default must be wrapped in single quotes, with embedded
                                // quotes doubled. For example, 'it''s' becomes it's. If a doubled
                                // quote is still present after unescaping, the value is rejected.
                                if (!par.DefaultValue.StartsWith('\'') || !par.DefaultValue.EndsWith('\'')) throw new Exception();

                                par.DefaultValueParsed = par.DefaultValue.Trim('\'').Replace("''", "'");
                                if (((string)par.DefaultValueParsed).IndexOf("''") != -1) throw new Exception();
                                break;

                            case SqliteType.Blob:
                                // A Blob default is left unparsed, so it is later added with a
                                // null value and bound as DBNull.
                                break;
                        }
                    }
                }
                catch
                {
                    errors.Add($"parameter '{par.Name}': invalid default value ({par.DefaultValue})");
                    par.DefaultValueParsed = null;
                    return;
                }

                paramParsedList.Add(par);
            });

            // valida se há duplicidade no parse
            {
                var errorParams = paramParsedList.GroupBy(x => x.Name.ToLower()).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
                if (errorParams.Count() > 0)
                {
                    errors.AddRange(errorParams.Select(x => $"There are duplicates of the parameter declaration: {x}"));
                }
            }
            
            // valida se os params esperados estão sobrando
            {
                var errorParams = procParamList.Where(x => !paramParsedList.Any(y => y.Name == x)).ToList();
                if (errorParams.Count() > 0)
                {
                    errors.AddRange(errorParams.Select(x => $"parameter not declared: {x}"));
                }
            }

            // Declaration errors are thrown first, so the required-parameter check only runs
            // against a valid declaration list.
            if (errors.Count > 0)
            {
                throw new Exception(string.Join(Environment.NewLine, errors));
            }

            // valida se os required params estão faltando
            {
                // Keys are compared exactly with the lowercased declared names. A required
                // parameter counts as sent only if the caller's key, after UpdateParamNames, is
                // that same ":name".
                var errorParams = paramParsedList.Where(x => !x.IsOptional && !parametersUpdated.Any(y => y.Key == x.Name))
                                                 .Select(x => x.Name).ToList();
                if (errorParams.Count() > 0)
                {
                    errors.AddRange(errorParams.Select(x => $"required parameter is not sended: {x}"));
                }
            }

            if (errors.Count > 0)
            {
                throw new Exception(string.Join(Environment.NewLine, errors));
            }

            // insere os optionals que não vieram
            paramParsedList.Where(x => x.IsOptional && !parametersUpdated.Any(y => y.Key == x.Name))
                           .ForEach(x =>
                                {
                                    if (x.HasDefault)
                                    {
                                        parametersUpdated.Add(new KeyValuePair<string, object>(x.Name, x.DefaultValueParsed));
                                    }
                                    else
                                    {
                                        parametersUpdated.Add(new KeyValuePair<string, object>(x.Name, System.DBNull.Value));
                                    }
                                });
            }

        /// <summary>
        /// One parsed entry of a routine's parameter declaration. TypeParsed starts as Blob until
        /// the declared type is parsed.
        /// </summary>
        private class SQLiteProcedureParam
            {
            public bool IsOptional { get; set; }
            public string Name { get; set; } = string.Empty;
            public string Type { get; set; } = string.Empty;
            [MemberNotNullWhen(true, nameof(DefaultValueParsed))]
            public bool HasDefault { get; set; }
            public string DefaultValue { get; set; } = string.Empty;
            public SqliteType TypeParsed { get; set; } = SqliteType.Blob;
            public object? DefaultValueParsed { get; set; }
            }

        /// <summary>
        /// Uses the caller's command to look up the routine row, then restores the command's text
        /// and type and clears its parameters so the lookup parameter does not leak into the real
        /// call. On a throw the command is left altered, but ExecuteOnConnect disposes it anyway.
        /// </summary>
        private void GetStoredProcedureContent(SqliteCommand command, string input, out string procedureName, out string procedureParams, out string procedureText)
            {
            // guarda estado atual
            var sqlTmp = command.CommandText;
            var typeTmp = command.CommandType;

            // executa comando
            command.CommandType = CommandType.Text;
            command.CommandText = "select procedure_name, params, text from procedures where procedure_name = :procedure_name";
            command.Parameters.AddWithValue(":procedure_name", input);
            using (var reader = command.ExecuteReader())
                {
                if (!reader.Read())
                    {
                    throw new Exception("procedure '" + input + "' not found");
                    }
                // Columns are read by the RPSP property names through the translator.
                IDataRecordSpecified record = new SQLiteDataRecordSpecified(reader, Translator);
                procedureName = record.Get<string>(nameof(RPSP.ProcedureName));
                procedureParams = record.Get<string>(nameof(RPSP.Params));
                procedureText = record.Get<string>(nameof(RPSP.Text));
                
                // valida se o parameter bate com o procedure_name
                if(procedureName != input)
                    {
                    throw new Exception($"invalid procedure name (requested: {input}; received: {procedureName})");
                    }
                }

            // restaura estado
            command.CommandText = sqlTmp;
            command.CommandType = typeTmp;
            command.Parameters.Clear();
            }

        /// <summary>
        /// In non-strict mode, brackets are removed and each dot-separated segment is snake-cased,
        /// then the segments are joined with "_". For example, "[Dbo].[GetUsers]" becomes
        /// "dbo_get_users".
        /// </summary>
        private string GetCommandText(RequestParams requestParams)
            {
            if (requestParams.WithStrictSyntax)
            {
                return requestParams.CommandText;
            }
            else
            {
                return requestParams.CommandText.Remove("[").Remove("]").Split('.')
                               .Select(x => Translator.TranslateMemberName(x))
                               .Join("_");
            }
            }

        private SqliteCommand CreateCommand(SqliteConnection connection, RequestParams requestParams)
            {
            if (requestParams.CommandText.IsNullOrEmpty()) throw new ArgumentNullException("sql");

            var fixedCommandText = GetCommandText(requestParams);

            // Built before the routine lookup because ValidateAndCompleteParams appends optional
            // defaults to this same list.
            var completeParams = UpdateParamNames(requestParams: requestParams);

            SqliteCommand dbCommand = connection.CreateCommand();
            // The command timeout is copied from the connection's timeout.
            dbCommand.CommandTimeout = connection.ConnectionTimeout;

            // Registered as deterministic on each call, so the function is available even on a
            // reused connection.
            connection.CreateFunction("str_to_int_json_arr", _funcStrToIntJsonArr, true);

            // verifica se faz uso de procedure
            if (requestParams.IsStoredProcedure)
                {
                GetStoredProcedureContent(dbCommand, fixedCommandText, out var procedureName, out var procedureParams, out var procedureText);
                ValidateAndCompleteParams(procedureName, procedureParams, procedureText, completeParams);
                
                // For a stored routine, the translated name only served as the lookup key; the
                // stored text is what actually runs.
                fixedCommandText = procedureText;
                }

            // Checked again because a stored routine's text may itself be empty.
            if (fixedCommandText.IsNullOrEmpty()) throw new ArgumentNullException("sql");

            // seta os parametros
            dbCommand.CommandType = CommandType.Text;
            dbCommand.CommandText = fixedCommandText;

            if (completeParams.Count > 0)
            {
                foreach (KeyValuePair<string, object> param in completeParams)
                {
                    // A null value is bound as DBNull.Value.
                    dbCommand.Parameters.AddWithValue(param.Key, param.Value ?? (param.Value is Guid ? Guid.Empty : DBNull.Value));
                }
            }

            return dbCommand;
            }

        /// <summary>
        /// Shared by every public method. If the connection string carries an existing
        /// SqliteConnection, it is used as is, without Open, and left undisposed. Otherwise a new
        /// connection is opened and disposed in the finally block. The lock covers the whole call,
        /// including the delegate's reads.
        /// </summary>
        private TResult ExecuteOnConnect<TResult>(RequestParams requestParams, Func<SqliteCommand, TResult> func)
            {
            return _lockService.Lock(requestParams.ConnectionString.Value, () =>
            {
                var disposeConn = !(requestParams.ConnectionString.DatabaseConnection is SqliteConnection);
                var conn = disposeConn ? CreateConnection(requestParams.ConnectionString) : (SqliteConnection)requestParams.ConnectionString.DatabaseConnection!;
                
                try
                {
                    using (SqliteCommand dbCommand = CreateCommand(conn, requestParams))
                    {
                        return func(dbCommand);
                    }
                }
                finally
                {
                    if (disposeConn)
                    {
                        conn?.Dispose();
                    }
                    conn = null;
                }
            });
        }


        public void ExecuteNonQuery(RequestParams requestParams)
            {
            ExecuteOnConnect(requestParams, command => command.ExecuteNonQuery());
            }

        public object ExecuteScalar(RequestParams requestParams)
            {
            return ExecuteOnConnect(requestParams, command => command.ExecuteScalar());
            }

        public TResult ExecuteScalar<TResult>(RequestParams requestParams)
            {
            // The raw scalar is converted to TResult by SQliteConvert.Convert.
            return ExecuteOnConnect(requestParams, command => SQliteConvert.Convert<TResult>(command.ExecuteScalar()));
            }

        /// <summary>
        /// Converters are applied in order, one per result set. Each converter consumes every row
        /// of its set before NextResult moves on, and the same record wrapper is reused across
        /// sets. ProcessExtraSelect is then given the reader and list for the extra result handling
        /// that extraSelectType selects.
        /// </summary>
        private IEnumerable<TEntity> ExecuteSelectMany<TEntity>(SelectType extraSelectType, RequestParamsSelect<TEntity> requestParams)
            {
            // At least one converter is required, since each converter maps one result set.
            if (requestParams.Converters == null || requestParams.Converters.Count() < 1) throw new ArgumentNullException("converters");
            return ExecuteOnConnect(requestParams, command =>
            {
                var lst = SqlHelperExtensions.CreateList<TEntity>(extraSelectType);

                using (var idr = command.ExecuteReader())
                {
                    var record = new SQLiteDataRecordSpecified(idr, Translator);
                    foreach (var converter in requestParams.Converters)
                    {
                        while (idr.Read())
                        {
                            converter(record, lst);
                        }

                        idr.NextResult();
                    }
                    idr.ProcessExtraSelect(Translator, lst, extraSelectType, record);
                }

                return lst;
            });
            }

        public IEnumerable<TEntity> ExecuteSelectMany<TEntity>(RequestParamsSelect<TEntity> requestParams) => ExecuteSelectMany(SelectType.Default, requestParams);
        
        /// <summary>
        /// These casts need CreateList to have returned a ListWithPage or ListWithOffer for the
        /// given SelectType; otherwise they throw InvalidCastException.
        /// </summary>
        public IEnumerableWithPage<TEntity> ExecuteSelectManyWithPage<TEntity>(RequestParamsSelect<TEntity> requestParams) => (ListWithPage<TEntity>)ExecuteSelectMany(SelectType.Page, requestParams);
        public IEnumerableWithOffer<TEntity> ExecuteSelectManyWithOffer<TEntity>(RequestParamsSelect<TEntity> requestParams) => (ListWithOffer<TEntity>)ExecuteSelectMany(SelectType.Offer, requestParams);

        }

}
