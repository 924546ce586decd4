/*
 * Per-selection context holding a free-form item dictionary and a replaceable call stack log.
 */
using Kit.Helpers.Log;

namespace Kit.Helpers.Repository;

public interface ISelectContext
{
    /// <summary>
    /// Custom storage at time, example - login hints.
    /// </summary>
    IDictionary<object, object> Items { get; }
    ICallStackLog CallStackLog { get; set; }
}
