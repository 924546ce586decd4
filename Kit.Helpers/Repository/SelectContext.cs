/*
 * Context for one selection: an empty Items dictionary for objects shared along the way, and the
 * empty CallStackLog, which callers may replace.
 */
using Kit.Helpers.Log;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;

namespace Kit.Helpers.Repository
{      
    public class SelectContext : ISelectContext
    {
        #region Data
        public IDictionary<object, object> Items { get; }
        public ICallStackLog CallStackLog { get; set; }
        #endregion

        #region Constructors
        public SelectContext()
        {
            Items = new Dictionary<object, object>();
            CallStackLog = Log.CallStackLog.Empty;
        }
        #endregion
    }
}
