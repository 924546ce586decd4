/*
 * Marks a model class for which JavaScript documentation is to be generated.
 */
namespace Kit.Helpers;

[AttributeUsage(AttributeTargets.Class)]
public class NeedToGenerateJsDocAttribute : Attribute
{
}
