/*
 * Rendering modes, full or partial page, each either standalone or inside an iframe.
 */
namespace Microsoft.AspNetCore.Mvc;

public enum ViewMode
{
    Full = 0,
    Partial = 1,
    IFrameFull = 2,
    IFramePartial = 3
}
