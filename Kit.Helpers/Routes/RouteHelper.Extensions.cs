/*
 * Extension methods that register controller routes on an IRouteBuilder and record every
 * registered action in the static ControllerMethods list. AddRoute builds a Route whose defaults
 * hold the controller and action, adds it to the builder, wraps it in a RouteFluent for further
 * rules, and appends a ControllerMethod that shares that wrapper. AddController and
 * AddControllerBase return per-controller fluent builders. Routes are built with a resolver that
 * wraps the application's inline constraint resolver, so template constraints it does not know are
 * still accepted.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Patterns;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;

namespace Kit.Helpers.Routes
{
    /// <summary>
    /// Routing - РАБОТА С МАРШРУТАМИ
    /// </summary>
    public static class RouteHelper_Extensions
    {
        /// <summary>
        /// Контейнер для методов
        /// <para>ВНИМАНИЕ! - создается только при конфигурировании в startup.cs</para>
        /// </summary>
        public static List<ControllerMethod> ControllerMethods = new List<ControllerMethod>();

        /// <summary>
        /// Либо один, либо другой, если оба нули.. то значит такое состояние считается, что они равны
        /// </summary>
        internal class NullRouteConstraint : IRouteConstraint
        {
            /// <summary>
            /// The private constructor leaves Instance as the only object of this type.
            /// </summary>
            private NullRouteConstraint()
            {
                // This is a singleton.
            }

            public static readonly NullRouteConstraint Instance = new NullRouteConstraint();

            public bool Match(HttpContext? httpContext, IRouter? route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection)
            {
                // Accepts every value, so a parameter given this constraint is not restricted at
                // all.
                return true;
            }
        }

        /// <summary>
        /// Фиксим бай-пасим баг, где ничего не предусмотренно для параметров route, включая параметр Nid
        /// </summary>
        private class BackCompatInlineConstraintResolver : IInlineConstraintResolver
        {
            private readonly IInlineConstraintResolver _inner;
            private readonly ParameterPolicyFactory _parameterPolicyFactory;

            public BackCompatInlineConstraintResolver(IInlineConstraintResolver inner, ParameterPolicyFactory parameterPolicyFactory)
            {
                _inner = inner;
                _parameterPolicyFactory = parameterPolicyFactory;
            }

            /// <summary>
            /// First asks the application's own resolver. If that resolver does not know the name
            /// but the parameter policy factory can still build a policy from it, the method
            /// returns the always-true NullRouteConstraint so that Route creation accepts the
            /// template instead of failing. It returns null only when neither one recognises the
            /// text.
            /// </summary>
            public IRouteConstraint? ResolveConstraint(string inlineConstraint)
            {
                var constraint = _inner.ResolveConstraint(inlineConstraint);
                if (constraint != null)
                {
                    return constraint;
                }

                // No route parameter is at hand here, so null is passed and only the inline text
                // decides whether a policy can be made.
                var parameterPolicy = _parameterPolicyFactory.Create(null!, inlineConstraint);
                if (parameterPolicy != null)
                {
                    // Lie to RouteCreation, we're a bad, filthy liar!
                    return NullRouteConstraint.Instance;
                }

                return null;
            }
        }

        /// <summary>
        /// Создает карту роутинга для контроллеров - определябщий метод, который должен вызываться после собственной реализации extensions.OptionRouteTable()
        /// Создаст синглентон с коллекцией методов контроллеров
        /// </summary>
        public static Routes.ControllerRouteFluent<TController> AddController<TController>(this IRouteBuilder routeTable) where TController : Controller => new Routes.ControllerRouteFluent<TController>(routeTable);

        /// <summary>
        /// Creates map for controllers - the determining method that should be called after own implementation of extensions.OptionApplicationPartRouteTable();
        /// This will create a singleton with a collection of controller methods
        /// </summary>
        public static Routes.ControllerBaseRouteFluent<TController> AddControllerBase<TController>(this IRouteBuilder routeTable) where TController : ControllerBase => new Routes.ControllerBaseRouteFluent<TController>(routeTable);

        /// <summary>
        /// Еще один (работает в обе стороны в Custom URLs remaining intact)
        /// </summary>
        public static RouteFluent AddRoute(this IRouteBuilder routeBuilder, string name, string url, string controller, string action, MethodInfo methodInfo)
        {
            // Requires IInlineConstraintResolver and ParameterPolicyFactory to be registered in
            // the builder's services; GetRequiredService throws otherwise.
            var constraintResolver = CreateInlineConstraintResolver(routeBuilder.ServiceProvider);

            // The defaults carry only controller and action. Constraints and data tokens start out
            // null and are filled in later by the RouteFluent calls made on the result.
            var route = new Route(
              routeBuilder.DefaultHandler,
              name,
              url,
              new RouteValueDictionary(new { controller, action }),
              null,
              null,
              constraintResolver);
            // The route is appended to the builder's collection, so it is tried after every route
            // registered before it.
            routeBuilder.Routes.Add(route);

            var result = new RouteFluent { Route = route };
            // The catalogue entry holds this same RouteFluent, so later Need/With calls change
            // what its Method and RouteDataTokens report.
            ControllerMethods.Add(new ControllerMethod(name, methodInfo, result));
            return result;
        }

        /// <summary>
        /// RouteData-GetBaseRoute: the route that matched the request, found among the routers
        /// recorded in the context's route data.
        /// </summary>
        public static RouteBase GetBaseRoute(this ControllerContext context) => context.RouteData.Routers.OfType<RouteBase>().FirstOrDefault()!;

        /// <summary>
        /// RouteData: forbidForReadonly
        /// Признак, указывающий, можно ли вызывать функцию в режиме readonly
        /// </summary>
        public static bool GetForbidForReadonly(this RouteData route) => (route.DataTokens["forbidForReadonly"] as bool?) ?? false;

        /// <summary>
        /// A new wrapping resolver is built for every AddRoute call, from services resolved at that
        /// moment.
        /// </summary>
        private static IInlineConstraintResolver CreateInlineConstraintResolver(IServiceProvider serviceProvider)
        {
            var inner = serviceProvider.GetRequiredService<IInlineConstraintResolver>();
            var parameterPolicyFactory = serviceProvider.GetRequiredService<ParameterPolicyFactory>();

            return new BackCompatInlineConstraintResolver(inner, parameterPolicyFactory);
        }
    }
}
