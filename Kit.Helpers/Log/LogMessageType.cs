/*
 * Log severities, ordered from Debug at 1 to Error at 4.
 */
namespace Kit.Helpers.Log;

public enum LogMessageType
{
    Debug = 1,
    Info = 2,
    Warn = 3,
    Error = 4
}
