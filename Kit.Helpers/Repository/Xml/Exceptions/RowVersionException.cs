/*
 * An exception for row version errors that can carry an operation logger along with its message.
 * The logger field starts as the shared empty logger, so it holds a logger object even when the
 * constructor used takes none. Only the message-and-logger constructor replaces it, with whatever
 * logger the caller passes.
 */
using Kit.Helpers.Log;

namespace Kit.Helpers.Repository.Xml.Exceptions;

/// <summary>
/// Исключения версии строки
/// </summary>
public class RowVersionException : Exception
{
    /// <summary>
    /// Логгер операций
    /// </summary>
    public IOperationLogger OperationLogger = Kit.Helpers.Log.OperationLogger.Empty;

    /// <summary>
    /// Создает экземпляр класса
    /// </summary>
    public RowVersionException()
    {
    }

    /// <summary>
    /// Создает экземпляр класса
    /// </summary>
    /// <param name="message">Сообщение</param>
    public RowVersionException(string message) : base(message)
    {
    }

    /// <summary>
    /// Создает экземпляр класса
    /// </summary>
    /// <param name="message">Сообщение</param>
    /// <param name="inner">Inner исключение</param>
    public RowVersionException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Создает экземпляр класса
    /// </summary>
    /// <param name="message">Сообщение</param>
    /// <param name="operationLogger">Логгер операций</param>
    public RowVersionException(string message, IOperationLogger operationLogger) : base(message)
    {
        OperationLogger = operationLogger;
    }
}
