/*
 * Numbers calls the same way as CallStackLog, but writes each timing to a shared StreamWriter as
 * soon as the call ends instead of storing it. Children created by NextLevel share the writer and
 * add their own path prefix, so lines appear in completion order. FinishLevel only drops child
 * references, and LogMessage is always empty.
 */
using System.Collections.Concurrent;
using System.Data.SqlTypes;
using System.Diagnostics;

namespace Kit.Helpers.Log
{
    public class CallStackLogFile : ICallStackLog
    {
        protected ConcurrentBag<CallStackLogFile> ChildCallStackLogs { get; set; }
        public static ICallStackLog Empty => new EmptyCallStackLog();
        protected readonly int _level;
        protected readonly string _path;
        protected string? _currentCall;
        protected int _number;
        protected string Number => _number.ToString("D5");
        protected readonly StreamWriter _writer;

        protected object _lock = new object();
        protected readonly Stopwatch _stopwatch = new Stopwatch();

        public CallStackLogFile(StreamWriter writer)
        {
            _writer = writer;
            ChildCallStackLogs = new ConcurrentBag<CallStackLogFile>();
            _level = 0;
            _path = "";
            _number = 1;
        }

        public CallStackLogFile(StreamWriter writer, int level, string path)
        {
            _writer = writer;
            ChildCallStackLogs = new ConcurrentBag<CallStackLogFile>();
            _level = level;
            _path = path;
            _number = 1;
        }

        public string LogMessage => string.Empty;

        public ICallStackLog NextLevel()
        {
            // The child writes to the same writer, with the parent's current call number added to
            // its path.
            var result = new CallStackLogFile(_writer, _level + 1, _path + Number + ".");
            ChildCallStackLogs.Add(result);
            return result;
        }

        public void FinishLevel()
        {
            ChildCallStackLogs = new ConcurrentBag<CallStackLogFile>();
        }

        public void BeginCall(string message)
        {
            _currentCall = message;
            _stopwatch.Restart();
        }

        public void EndCall()
        {
            _stopwatch.Stop();
            lock (_lock)
            {
                // Elapsed time is converted to microseconds and then formatted as milliseconds.
                // The written line looks like "00002.00001 Load. Time - 1.234 ms".
                var freq = Stopwatch.Frequency / 1000000;
                var elapsed = _stopwatch.ElapsedTicks / freq;
                string ms = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000}", elapsed / 1000f);
                // When the writer is null nothing is written, but the call number still advances.
                _writer?.WriteLine($"{_path}{Number} {_currentCall.ToStringOrEmpty()}. Time - {ms} ms");
                _number++;
            }
        }
    }
}
