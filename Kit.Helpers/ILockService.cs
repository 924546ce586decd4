/*
 * Runs an action under a lock selected by key, either with or without a result.
 */
namespace Kit.Helpers;

public interface ILockService<in TKey>
{
    TResult Lock<TResult>(TKey lockKey, Func<TResult> action);
    void Lock(TKey lockKey, Action action);
}
