/*
 * Collects script and stylesheet URLs for one request, with load options, and gives each file a
 * priority group for ordered loading. A file added with the Same mode joins the current group,
 * while After opens the next group first. A URL already in the list is ignored and does not change
 * the group counter.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Linq;

namespace Kit.Helpers.Mvc.TagHelpers;

/// <summary>
/// Контекст файлов (на данном этапе)
/// </summary>
public class FileTagHelperContext
{
    /// <summary>
    /// Current priority group, starting at 0 and only ever increased.
    /// </summary>
    private uint _priority;

    public FileTagHelperContext(HttpContext httpContext, bool needDynamicLoad, string allFilesLoadedEventName)
    {
        HttpContext = httpContext;
        IsDynamicLoad = needDynamicLoad;
        EventNameAllFilesLoaded = allFilesLoadedEventName;

        Files = new List<File>();

        _priority = 0;
    }

    #region for Options

    public HttpContext HttpContext { get; }
    public bool IsDynamicLoad { get; }
    public string EventNameAllFilesLoaded { get; }
    public bool NeedPrependDomain { get; init; }
    public bool NeedAppendVersion { get; init; }

    #endregion

    public List<File> Files { get; }

    public void SetPriorityAfter()
    {
        _priority++;
    }

    public void AddFile(string url, LoadEntityType entityType, PriorityChangeMode mode)
    {
        if (Files.Any(x => x.Url == url))
            return;

        if (mode == PriorityChangeMode.After)
            SetPriorityAfter();

        // For example, adding a.js with Same, b.js with After and c.css with Same gives priorities
        // 0, 1 and 1.
        Files.Add(new File(url, entityType, _priority));
    }

    /// <summary>
    /// Файл
    /// </summary>
    public class File
    {
        public File(string url, LoadEntityType type, uint priority)
        {
            Url = url;
            Type = type;
            Priority = priority;
            // Loaded has no setter, so it stays false for every file.
            Loaded = false;
        }

        public string Url { get; }
        public LoadEntityType Type { get; }
        public uint Priority { get; }
        public bool Loaded { get; }
    }

    public enum LoadEntityType
    {
        Script = 1,
        Stylesheet = 2
    }

    public enum PriorityChangeMode
    {
        Same = 1,
        After = 2
    }
}
