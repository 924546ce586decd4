/*
 * Adds up how many times named operations run and how long they take in total. Log runs an action
 * under a stopwatch and accumulates its count and elapsed time into an OperationResult kept per
 * name. EmptyOperationLogger runs the action without timing anything. The backing Dictionary takes
 * no locks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Kit.Helpers.Log
{   
    public class OperationResult
    {

        #region Properties

        public string Title { get; set; }

        public int Level { get; set; }

        public int Count { get; set; }

        public TimeSpan Elapsed { get; set; }

        #endregion

        #region Constructors

        public OperationResult()
        {
            Title = string.Empty;
        }

        #endregion
    }

    public class EmptyOperationLogger : IOperationLogger
    {
        public IEnumerable<OperationResult> GetOperationResults()
        {
            return new List<OperationResult>();
        }

        public string GetOperationResultsAsText()
        {
            return "";
        }

        public void Log(string operation, int level, Action action)
        {
            action?.Invoke();
        }
    }  
    public class OperationLogger : IOperationLogger
    {

        #region Fields

        private readonly IDictionary<string, OperationResult> _operationResults;

        #endregion

        #region Constructors

        public OperationLogger()
        {
            _operationResults = new Dictionary<string, OperationResult>();
        }

        #endregion

        /// <summary>
        /// Each read creates a new EmptyOperationLogger.
        /// </summary>
        public static IOperationLogger Empty => new EmptyOperationLogger();

        #region Methods

        public void Log(string operation, int level, Action action)
        {
            var stopwatch = new Stopwatch();
            // The finally block records the timing even when the action throws, and the exception
            // still reaches the caller. A null action is counted with near-zero time.
            try
            {
                stopwatch.Start();
                action?.Invoke();
            }
            finally
            {
                stopwatch.Stop();
                // Level is taken from the first call for a given name only. For example, two
                // Log("load", …) calls give Count 2 and the sum of both elapsed times.
                var result = _operationResults.GetByKey(operation);
                if (result == null)
                {
                    result = new OperationResult
                    {
                        Title = operation,
                        Count = 0,
                        Level = level,
                        Elapsed = new TimeSpan()
                    };
                    _operationResults.Add(operation, result);
                }
                result.Count++;
                result.Elapsed += stopwatch.Elapsed;
            }
        }

        public IEnumerable<OperationResult> GetOperationResults()
        {
            // Returns the dictionary's live Values view, not a copy.
            return _operationResults.Values;
        }

        /// <summary>
        /// Only titles are written, one per line in dictionary order, without counts or times.
        /// </summary>
        public string GetOperationResultsAsText()
        {
            string val = "";
            foreach (var item in _operationResults)
            {
                val += item.Value.Title + Environment.NewLine;
            }
            return val;
        }

        #endregion
    }
}
