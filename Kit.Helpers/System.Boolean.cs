/*
 * Gives the lowercase JavaScript literal for a bool, for writing into scripts.
 */
namespace Kit.Helpers
{
    public static class SystemBooleanExtensionMethods
    {
        public static string ToJsString(this bool value)
        {
            return value ? "true" : "false";
        }
    }
}
