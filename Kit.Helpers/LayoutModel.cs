/*
 * Base model of a layout page: Fill keeps the request's HttpContext and the controller's context
 * for the layout to read.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Kit.Helpers;

public class LayoutModel
{
    public HttpContext HttpContext { get; private set; } = null!;
    public ControllerContext ControllerContext { get; private set; } = null!;

    public virtual void Fill(HttpContext httpContext, ControllerContext controllerContext)
    {
        HttpContext = httpContext;
        ControllerContext = controllerContext;
    }
}
