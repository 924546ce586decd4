/*
 * Route constraint that matches a request by whether it carries a non-blank Content-Type header,
 * so a route can either demand a body or refuse one.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Kit.Helpers.Routes
{
    public class BodyConstraint : IRouteConstraint
    {
        private readonly bool _required;

        public BodyConstraint(bool required)
        {
            _required = required;
        }

        #region IRouteConstraint
        public bool Match(HttpContext? httpContext, IRouter? route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection)
        {
            bool completed = !string.IsNullOrWhiteSpace(httpContext?.Request.ContentType);
            // With required = false, only requests without a Content-Type match. A null
            // HttpContext counts as having no body.
            return _required == completed;
        }
        #endregion
    }
}
