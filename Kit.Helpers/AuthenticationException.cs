/*
 * Signals that the user must sign in before going on. Each constructor falls back to the fixed
 * default text when given a null message. RedirectUrl stays null unless the throwing code sets it.
 */
using System;

namespace Kit.Helpers
{
    public class AuthenticationException : Exception
    {
        private const string _messageDefault = "Необходимо выполнить вход в систему";

        public string RedirectUrl { get; set; }

        public AuthenticationException()
            : base(_messageDefault)
        {
        }
        public AuthenticationException(string message)
            : base(message ?? _messageDefault)
        {
        }
        public AuthenticationException(string message, Exception exception)
            : base(message ?? _messageDefault, exception)
        {
        }
    }
}
