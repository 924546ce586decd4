/*
 * Signals that the current user may not perform an operation. A null message falls back to the
 * fixed default text. RedirectUrl stays null unless the throwing code assigns one.
 */
using System;

namespace Kit.Helpers
{
    public class AuthorizationException : Exception
    {
        private const string _messageDefault = "Нет доступа к выполнению операции";

        public string RedirectUrl { get; set; }

        public AuthorizationException()
            : base(_messageDefault)
        {
        }
        public AuthorizationException(string message)
            : base(message ?? _messageDefault)
        {
        }
        public AuthorizationException(string message, Exception exception)
            : base(message ?? _messageDefault, exception)
        {
        }
    }
}
