/*
 * Decides whether the current request should be answered as JSON. It finds the action's method by
 * reflection and checks whether that method is declared to return JsonResult.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using System;
using System.Linq;
using System.Reflection;

namespace Kit.Helpers
{
    public static class MicrosoftAspNetCoreHttpHttpContextExtentions
    {
        public static bool NeedResponseJsonResult(this HttpContext context, Exception ex = null)
        {
            MethodInfo method = null;
            var routeData = context.GetRouteData();
            var controllerName = routeData?.Values["controller"]?.ToString();
            var actionName = routeData?.Values["action"]?.ToString();
            // Every loaded assembly is scanned for a type whose name matches the controller route
            // value plus "Controller", ignoring case. For example, controller=Worker finds
            // WorkerController. The first match stops the search, and the action is then looked up
            // by its exact public method name; of overloads such as a GET and a POST action, the
            // first public one is taken.
            if (!string.IsNullOrEmpty(controllerName) && !string.IsNullOrEmpty(actionName))
            {
                // Находим сборку, в которой находится контроллер
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var controllerType = asm.GetTypes()?.FirstOrDefault(t => string.Equals(t.Name, controllerName + "Controller", StringComparison.OrdinalIgnoreCase));
                    if (controllerType != null)
                    {
                        // Используем рефлексию для получения метода контроллера по имени
                        method = controllerType.GetMethods().FirstOrDefault(m => m.Name == actionName);
                        break;
                    }
                }
            }
            // When the route lookup finds no method, the method where the exception was thrown is
            // used instead.
            if (method == null && ex?.TargetSite is MethodInfo methodInfo)
            {
                method = methodInfo;
            }
            // Only an exact declared JsonResult return type counts. IActionResult or
            // Task<JsonResult> gives false.
            return method != null && method.ReturnType.Equals(typeof(JsonResult));
        }
    }
}
