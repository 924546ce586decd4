/*
 * Keyed locking: one lock object per key, created on first use, so actions under the same key run
 * one at a time while different keys run in parallel.
 */
using System.Collections.Concurrent;

namespace Kit.Helpers;

public class LockService<TKey> : ILockService<TKey> where TKey : notnull
{
    private readonly ConcurrentDictionary<TKey, object> _locks = new ConcurrentDictionary<TKey, object>();

    public TResult Lock<TResult>(TKey lockKey, Func<TResult> action)
    {
        lock (_locks.GetOrAdd(lockKey, _ => new object()))
        {
            return action();
        }
    }

    public void Lock(TKey lockKey, Action action)
    {
        Lock(lockKey, () => { action(); return true; });
    }
}
