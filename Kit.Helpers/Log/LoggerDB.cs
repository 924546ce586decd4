/*
 * Keeps pending log entries in memory, keyed by Guid, in a static concurrent dictionary. When
 * enabled, Log stores a LoggerItems record and returns a LoggerKey, and disposing that key calls
 * Commit. Commit works out the entry's duration, removes the entry and stores it in the
 * logger_items table of the "LogDb" ConnectionString database (PostgreSQL), which the same command
 * creates when it is missing. When the "LogDb" IsRun setting is false, or Configure has not run,
 * keys carry Guid.Empty and nothing is stored.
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
        #region Fields        

        /// <summary>
        /// Shared by the whole process, so entries from every thread and request end up in this one
        /// dictionary.
        /// </summary>
        private static ConcurrentDictionary<Guid, LoggerItems> _items = new ConcurrentDictionary<Guid, LoggerItems>();

        private static string _connectionString;

        private static bool _isRun;

        private const string _createIfNotExists =
            "create table if not exists logger_items (id bigserial primary key, session_key text, log_message_type integer not null, " +
            "date_created timestamp with time zone not null, target text, action text, message text, duration double precision not null); ";

        private const string _insert =
            "insert into logger_items (session_key, log_message_type, date_created, target, action, message, duration) " +
            "values (:_session_key, :_log_message_type, :_date_created, :_target, :_action, :_message, :_duration); ";

        #endregion

        #region Methods

        /// <summary>
        /// Конфигуратор
        /// </summary>
        /// <param name="configuration"></param>
        public static void Configure(IConfiguration configuration)
        {
            var configurationHelper = new ConfigurationHelper(configuration, "LogDb");
            _connectionString = configurationHelper.GetAppSettingValue("ConnectionString", false);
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
                double duration = ((finishDate ?? DateTime.UtcNow) - item.DateCreated).TotalMilliseconds;
                _items.TryRemove(key.Key, out item);
                item.Duration = duration;
                Save(item);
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
            if (!_isRun) return;
            // One row per timing: its key is the message and its value, in microseconds, the
            // duration, stored in milliseconds like the entries of Log.
            foreach (var key in logs)
            {
                Save(new LoggerItems
                {
                    SessionKey = sessionKey,
                    LogMessageType = type,
                    DateCreated = dateTime,
                    Target = target,
                    Action = action,
                    Message = key.Key,
                    Duration = key.Value / 1000d
                });
            }
        }

        private static void Save(LoggerItems item)
        {
            new ConnectionString { Type = ConnectionStringType.Postgres, Value = _connectionString }
                .PrepareExecute(_createIfNotExists + _insert)
                .AsSqlText()
                .WithStrictSyntax()
                .AddParameter("SessionKey", item.SessionKey)
                .AddParameter("LogMessageType", (int)item.LogMessageType)
                .AddParameter("DateCreated", item.DateCreated)
                .AddParameter("Target", item.Target)
                .AddParameter("Action", item.Action)
                .AddParameter("Message", item.Message)
                .AddParameter("Duration", item.Duration)
                .ExecuteNonQuery();
        }

        #endregion
    }
}
