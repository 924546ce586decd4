/*
 * Returns the eventNameIframe query value, or null when the value is absent, empty or only
 * whitespace.
 */
using Microsoft.AspNetCore.Http;

namespace Kit.Helpers
{
    public static class MicrosoftAspNetCoreHttpHttpRequestExtentions
    {
        public static string TryGetEventNameIFrame(this HttpRequest request)
        {
            var result = (string)request.Query["eventNameIframe"];
            return string.IsNullOrWhiteSpace(result) ? null : result;
        }
    }
}
