/*
 * Records how long sequential calls take, arranged as a tree of levels with dotted, zero-padded
 * numbers. BeginCall and EndCall time one call at a time per instance and store microseconds under
 * "path number message". NextLevel creates a child whose keys carry the parent's current number as
 * a prefix. FinishLevel adds the children's timings into the parent and drops the children.
 * LogMessage renders all entries sorted by key in milliseconds. EmptyCallStackLog accepts the same
 * calls and records nothing.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;

namespace Kit.Helpers.Log
{
    public class EmptyCallStackLog : ICallStackLog
    {
        public string LogMessage => "";

        public ICallStackLog NextLevel()
        {
            return CallStackLog.Empty;
        }

        public void FinishLevel()
        { }

        public void BeginCall(string message)
        {
        }

        public void EndCall()
        {
        }
    }
    public class CallStackLog : ICallStackLog
    {
        protected ConcurrentDictionary<string, long> Logs { get; }
        protected ConcurrentBag<CallStackLog> ChildCallStackLogs { get; set; }
        /// <summary>
        /// Each read creates a fresh EmptyCallStackLog instance.
        /// </summary>
        public static ICallStackLog Empty => new EmptyCallStackLog();
        protected readonly int _level;
        protected readonly string _path;
        protected string? _currentCall;
        protected int _number;
        /// <summary>
        /// Zero-padding to five digits, so 1 becomes "00001", keeps string order equal to call
        /// order up to 99999 calls.
        /// </summary>
        protected string Number => _number.ToString("D5");

        /// <summary>
        /// There is one stopwatch per instance, so BeginCall and EndCall must alternate; nested
        /// calls are timed on the child that NextLevel returns.
        /// </summary>
        protected readonly Stopwatch _stopwatch = new Stopwatch();

        public CallStackLog()
        {
            Logs = new ConcurrentDictionary<string, long>();
            ChildCallStackLogs = new ConcurrentBag<CallStackLog>();
            _level = 0;
            _path = "";
            _number = 1;
        }

        public CallStackLog(int level, string path)
        {
            Logs = new ConcurrentDictionary<string, long>();
            ChildCallStackLogs = new ConcurrentBag<CallStackLog>();
            _level = level;
            _path = path;
            _number = 1;
        }

        public string LogMessage
        {
            get
            {
                var sb = new StringBuilder();
                string ms;
                foreach (var log in Logs.OrderBy(x => x.Key))
                {
                    // Stored values are microseconds, and dividing by 1000 gives milliseconds with
                    // three decimals, so 1234 becomes "1.234".
                    ms = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000}", log.Value / 1000f);
                    sb.AppendLine($"{log.Key}. Time - {ms} ms");
                }
                return sb.ToString();
            }
        }
        public ConcurrentDictionary<string, long> GetLogs => Logs;

        public ICallStackLog NextLevel()
        {
            // The child's prefix is the number of the call still open. With an empty path and
            // _number 3, the child's first key is "00003.00001 msg".
            var result = new CallStackLog(_level + 1, _path + Number + ".");
            ChildCallStackLogs.Add(result);
            return result;
        }

        public void FinishLevel()
        {
            // Child timings under a key the parent already has are summed into it. Replacing the
            // bag afterwards ensures each child is merged only once.
            foreach (var childLog in ChildCallStackLogs)
            {
                lock (Logs)
                {
                    foreach (var log in childLog.Logs)
                    {
                        if (Logs.ContainsKey(log.Key))
                        {
                            Logs[log.Key] += log.Value;
                        }
                        else
                        {
                            Logs[log.Key] = log.Value;
                        }
                    }
                }
            }
            ChildCallStackLogs = new ConcurrentBag<CallStackLog>();
        }

        public void BeginCall(string message)
        {
            _currentCall = message;
            _stopwatch.Restart();
        }

        public void EndCall()
        {
            _stopwatch.Stop();
            lock (Logs)
            {
                // Frequency divided by one million gives ticks per microsecond. At 10,000,000
                // ticks per second that is 10, so 25,000 elapsed ticks become 2,500 µs.
                var freq = Stopwatch.Frequency / 1000000;
                var elapsed = _stopwatch.ElapsedTicks / freq;
                // TryAdd keeps the first value when a key repeats, but the counter advances either
                // way.
                Logs.TryAdd($"{_path}{Number} {_currentCall.ToStringOrEmpty()}", elapsed);
                _number++;
            }
        }
    }
}
