/*
 * Keeps pending log entries in memory, keyed by Guid, in a static concurrent dictionary. When
 * enabled, Log stores a LoggerItems record and returns a LoggerKey, and disposing that key calls
 * Commit. Commit works out the entry's duration and removes the entry. When the "LogDb" IsRun
 * setting is false, or Configure has not run, keys carry Guid.Empty and nothing is stored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Microsoft.Extensions.Configuration;

using static System.Net.Mime.MediaTypeNames;

namespace Kit.Helpers.Log
{
    /// <summary>
    /// A handle meant for a using block: explicit disposal commits the entry it refers to.
    /// </summary>
    public class LoggerKey : IDisposable
    {
        public Guid Key { get; set; }

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Only runs on explicit Dispose; a key cleaned up by the finalizer does not
                    // commit, and its entry stays in the dictionary.
                    LoggerDB.Commit(this);
                }
                disposed = true;
            }
        }

        ~LoggerKey()
        {
            Dispose(false);
        }
    }

    public class LoggerItems
    {
        #region Properties

        public string SessionKey { get; set; }

        public LogMessageType LogMessageType { get; set; }

        public DateTime DateCreated { get; set; }

        public string Target { get; set; }

        public string Action { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Always set to 0 when the entry is created.
        /// </summary>
        public double Duration { get; set; }

        #endregion
    }

    public static class LoggerDB
    {
        #region Fileds        

        /// <summary>
        /// Shared by the whole process, so entries from every thread and request end up in this one
        /// dictionary.
        /// </summary>
        private static ConcurrentDictionary<Guid, LoggerItems> _items = new ConcurrentDictionary<Guid, LoggerItems>();

        private static string _connectionString;

        private static bool _isRun;

        #endregion

        #region Methods

        /// <summary>
        /// Конфигуратор
        /// </summary>
        /// <param name="configuration"></param>
        public static void Configure(IConfiguration configuration)
        {
            _connectionString = "";
            var configurationHelper = new ConfigurationHelper(configuration, "LogDb");
            // _isRun starts as false, so before Configure runs, Log always returns empty keys.
            _isRun = configurationHelper.GetAppSettingValue("IsRun").TryParseToBool();
        }

        public static LoggerKey Log(string sessionKey, LogMessageType type, string target, string action, string message)
        {
            // Stamps the entry with the current UTC time.
            return Log(sessionKey, type, DateTime.UtcNow, target, action, message);
        }

        public static LoggerKey Log(string sessionKey, LogMessageType type, DateTime dateCreated, string target, string action, string message)
        {
            if (_isRun)
            {
                var guid = Guid.NewGuid();

                var item = new LoggerItems()
                {
                    SessionKey = sessionKey,
                    Action = action,
                    DateCreated = dateCreated,
                    Duration = 0,
                    LogMessageType = type,
                    Message = message,
                    Target = target
                };
                _items.TryAdd(guid, item);
                return new LoggerKey() { Key = guid };
            }
            else return new LoggerKey() { Key = Guid.Empty };
        }

        public static void Commit(LoggerKey key, DateTime? finishDate = null)
        {
            // An unknown key, including Guid.Empty from disabled logging or an already committed
            // key, is ignored.
            if (_items.ContainsKey(key.Key))
            {
                var item = _items.GetByKey(key.Key);
                // The duration in milliseconds is measured from DateCreated to finishDate, or to
                // the current UTC time when finishDate is null.
                double dur = ((finishDate ?? DateTime.UtcNow) - item.DateCreated).TotalMilliseconds;
                _items.TryRemove(key.Key, out item);
            }
        }

        public static void Commit(params LoggerKey[] keys)
        {
            foreach (var item in keys)
            {
                Commit(item);
            }
        }

        public static void Commit(string sessionKey, LogMessageType type, string target, string action, DateTime dateTime, Dictionary<string, long> logs)
        {
            foreach (var key in logs)
            {
            }
        }

        #endregion
    }
}
