/*
 * Wraps a raw data record together with an Npgsql name translator and typed value conversion.
 */
using System.Data;
using Npgsql;

namespace Kit.Helpers;

public interface IDataRecordSpecified
{
    IDataRecord Src { get; }
    INpgsqlNameTranslator NameTranslator { get; }
    TValue Convert<TValue>(object value);
}
