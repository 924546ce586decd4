/*
 * Options for turning exceptions into text: combinable flags for which sections to include, and
 * modes for how stack traces appear in HTML and JSON output. The flag values are powers of two, so
 * they combine with bitwise OR; All is 1 | 2 | 4 = 7.
 */
using System.Net.Mail;
using System.Text.Json;
using Kit.Helpers.Extension;

namespace Kit.Helpers;
#region Enums
/// <summary>
/// what settings
/// </summary>
[Flags]
public enum ExceptionToStringSettings
{
    /// <summary>
    /// show exception informations
    /// </summary>
    ShowMessageAndInnerExceptionMessages = 1,

    /// <summary>
    /// show assembly information
    /// </summary>
    ShowAssemblyInformation = 2,

    /// <summary>
    /// show separator lines
    /// </summary>
    ShowSeparators = 4,

    /// <summary>
    /// all settings
    /// </summary>
    All = ShowMessageAndInnerExceptionMessages | ShowAssemblyInformation | ShowSeparators
}

/// <summary>
/// HTML output has two Comment variants that the JSON modes lack.
/// </summary>
public enum StackTraceModesHtml
{
    None = 0,
    Text = 1,
    Html = 2,
    CommentText = 3,
    CommentHtml = 4
}

public enum StackTraceModesJson
{
    None = 0,
    Text = 1,
    Html = 2
}

#endregion
