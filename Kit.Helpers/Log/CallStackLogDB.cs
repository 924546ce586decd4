/*
 * A CallStackLog that, when disposed, adds a "Full Time" entry holding the whole microseconds
 * elapsed since construction (UTC), the unit of the other entries. It then passes every timing,
 * together with the session key, type, target and action, to LoggerDB.Commit; the commit happens
 * once, and only through Dispose().
 */
using System.Collections.Concurrent;

namespace Kit.Helpers.Log
{
    public class CallStackLogDB : CallStackLog, IDisposable
    {
        #region Fields

        protected string _sessionKey;
        protected LogMessageType _type;
        protected string _target;
        protected string _action;
        protected DateTime _dateCreated;

        #endregion

        #region Constructors

        public CallStackLogDB(string sessionKey, LogMessageType type, string target, string action)
        {
            _sessionKey = sessionKey;
            _type = type;
            _target = target;
            _action = action;
            // Start of the "Full Time" measurement, taken in UTC when the object is constructed.
            _dateCreated = DateTime.UtcNow;
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // TryAdd leaves any existing "Full Time" entry as it is. ToDictionary hands
                    // Commit a snapshot copy rather than the live concurrent dictionary.
                    Logs.TryAdd("Full Time", Convert.ToInt64((DateTime.UtcNow - _dateCreated).TotalMicroseconds));
                    LoggerDB.Commit(_sessionKey, _type, _target, _action, _dateCreated, Logs.ToDictionary(x => x.Key, x => x.Value));
                }
                // The flag stops repeated Dispose calls from committing the same timings again.
                disposed = true;
            }
        }

        #endregion

    }
}
