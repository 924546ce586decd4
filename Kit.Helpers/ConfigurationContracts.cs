/*
 * Settings contracts: how exception stack traces are shown in JSON and HTML, and configuration
 * items that are filled from IConfiguration and carry a settable fill date.
 */
using Microsoft.Extensions.Configuration;

namespace Kit.Helpers;

public interface IConfigurationExceptionHandler
{
    StackTraceModesJson StackTraceModeJson { get; }
    StackTraceModesHtml StackTraceModeHtml { get; }
}

public interface IConfigurationItem
{
    DateTime FillDate { get; set; }
    void Init(IConfiguration configuration);
}
