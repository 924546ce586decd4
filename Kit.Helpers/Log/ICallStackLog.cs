/*
 * Builds a nested call log text, with levels and begin and end markers around each call.
 */

namespace Kit.Helpers.Log;

public interface ICallStackLog
{
    string LogMessage { get; }
    ICallStackLog NextLevel();
    void FinishLevel();
    void BeginCall(string message);
    void EndCall();
}
