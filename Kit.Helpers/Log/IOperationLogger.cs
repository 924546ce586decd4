/*
 * Logs named actions with a nesting level and returns the results as objects or as text.
 */
namespace Kit.Helpers.Log;

public interface IOperationLogger
{
    void Log(string operation, int level, Action action);
    IEnumerable<OperationResult> GetOperationResults();
    string GetOperationResultsAsText();
}
