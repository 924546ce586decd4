/*
 * Severity levels with the same names and values as LogMessageType.
 */
namespace Kit.Helpers.Log;

public enum TypeInfo
{
    Debug = 1,
    Info = 2,
    Warn = 3,
    Error = 4
}
