/*
 * A database record reader that overrides Convert, so every value it reads is turned into the
 * requested type by SQliteConvert.
 */
using Npgsql;
using System.Data;

namespace Kit.Helpers.SQLite
{
    class SQLiteDataRecordSpecified : DataRecordSpecified
    {
        public SQLiteDataRecordSpecified(IDataReader dataReader, INpgsqlNameTranslator nameTranslator) : base(dataReader, nameTranslator)
        {
        }
        public override TValue Convert<TValue>(object value) => SQliteConvert.Convert<TValue>(value);
    }
}
