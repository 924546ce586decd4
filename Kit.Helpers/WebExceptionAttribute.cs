/*
 * MVC filter that writes an unhandled action exception straight to the response.
 */
using Kit.Helpers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;

namespace Kit.Helpers
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class WebExceptionAttribute : ActionFilterAttribute, IExceptionFilter
    {
        public void OnException(ExceptionContext exceptionContext)
        {
            // Acts only if no earlier filter handled the exception. Marking it handled stops it
            // from propagating, and EmptyResult keeps MVC from rendering anything over the written
            // output.
            if (!exceptionContext.ExceptionHandled)
            {
                exceptionContext.ExceptionHandled = true;
                exceptionContext.HttpContext.Response.WriteException(exceptionContext.Exception);
                exceptionContext.Result = new EmptyResult();
            }
        }
    }
}
