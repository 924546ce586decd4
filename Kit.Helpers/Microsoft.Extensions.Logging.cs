/*
 * Writes method parameters to the trace log as one entry. The entry holds the method name, then
 * one line per parameter in the form param "name": followed by its JSON, or <NULL> for a null
 * value.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace Kit.Helpers
{
    public static class MicrosoftExtensionsLoggingExt
    {
        public static void LogParamTrace(this ILogger logger, string method, KeyValuePair<string, object> param) =>
            logger.LogParamsTrace(method, [param]);

        public static void LogParamsTrace(this ILogger logger, string method, IEnumerable<KeyValuePair<string, object>> @params)
        {
            logger.LogTrace(method + System.Environment.NewLine + @params.Select(x => $"param \"{x.Key}\": " + (x.Value?.JsonSerialize(true, false, true, null) ?? "<NULL>")).Join(System.Environment.NewLine));
        }
    }
}
