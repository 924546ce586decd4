/*
 * One entry in the catalogue of registered controller actions. Name, controller, template and
 * MethodInfo are captured once at construction, while Method and RouteDataTokens are read live
 * from the wrapped RouteFluent, so later fluent calls still show up in them.
 */
using Microsoft.AspNetCore.Routing;
using System.Reflection;

namespace Kit.Helpers.Routes
{
    /// <summary>
    /// Метод контролера
    /// </summary>
    public class ControllerMethod
    {
        public string Name { get; }
        public string Controller { get; }
        public string Method { get => _route.GetMethod(); }
        public string RouteTemplate { get; }
        public MethodInfo MethodInfo { get; }
        public RouteValueDictionary RouteDataTokens {
            get
            {
                RouteValueDictionary result = new RouteValueDictionary();
                // Copies the tokens into a new dictionary, so changes made by a caller do not
                // reach the route. Without a route the dictionary stays empty.
                _route.Route?.DataTokens?.ForEach(x => result.Add(x.Key, x.Value));
                return result;
            }
        }

        private RouteFluent _route { get; }
        public ControllerMethod(string name, MethodInfo methodInfo, RouteFluent route)
        {
            MethodInfo = methodInfo;
            _route = route;
            Name = name;
            // Taken from the "controller" default that AddRoute sets. It is empty when there is no
            // route or no such default.
            Controller = _route.Route?.Defaults["controller"]?.ToString() ?? string.Empty;
            RouteTemplate = _route.Route?.RouteTemplate ?? string.Empty;
        }
    }
}
