/*
 * Registers MVC routes for actions of TController on an IRouteBuilder and keeps each RouteFluent
 * the builder hands back, so later fluent calls can change the newest route or every route made so
 * far. The typed action methods in the other parts of this class all pass their selector to
 * AddRouteLambda, which takes the action's MethodInfo out of the expression and names the route
 * after controller and action. The single-route setters act on the last route added, so a setter
 * must come after the action call it belongs to. The _All setters reach only routes registered
 * before they run.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace Kit.Helpers.Routes {
    public partial class ControllerRouteFluent<TController> : IEndPointFluent<
        ControllerRouteFluent<TController>
    > where TController : Controller {

        /// <summary>
        /// Route table that every route from this helper goes into; set once by the constructor.
        /// </summary>
        private readonly IRouteBuilder _routeTable;
        /// <summary>
        /// Routes added through this instance, in call order; the last entry is the one the
        /// single-route setters change.
        /// </summary>
        private readonly System.Collections.Generic.List<RouteFluent> _routes;

        public ControllerRouteFluent(IRouteBuilder routeTable) {
            _routeTable = routeTable;
            _routes = new System.Collections.Generic.List<RouteFluent>();
        }

        /// <summary>
        /// Adds one route for the action named by actionSelector and returns this for chaining. The
        /// selector must be a method group such as c =&gt; c.Index, whose body is a conversion
        /// around a delegate-creating call on a constant MethodInfo; any other shape makes one of
        /// the casts below throw.
        /// </summary>
        private ControllerRouteFluent<TController> AddRouteLambda(
            string url,
            LambdaExpression actionSelector
        ) {
            // Strips one trailing "Controller", ignoring case: "HomeController" becomes "Home",
            // while a class named just "Controller" keeps its name because the length check needs
            // at least one character left.
            string controllerName = typeof(TController).Name;
            if(
                controllerName.EndsWith("Controller", StringComparison.OrdinalIgnoreCase) &&
                controllerName.Length > "Controller".Length
            )
                controllerName = controllerName.Remove(
                    controllerName.Length - "Controller".Length,
                    "Controller".Length
                );
            UnaryExpression unaryExpression = (UnaryExpression) actionSelector.Body;
            MethodCallExpression methodCallExpression = (MethodCallExpression) unaryExpression.Operand;
            ConstantExpression constantExpression = (ConstantExpression) methodCallExpression.Object;
            MethodInfo actionMethodInfo = (MethodInfo) constantExpression.Value;
            string actionName = actionMethodInfo.Name;
            // The fresh Guid gives each route its own name, so registering the same action twice
            // yields "Home_Index_" plus two different Guids instead of one repeated name.
            _routes.Add(_routeTable.AddRoute(
                $"{controllerName}_{actionName}_{Guid.NewGuid()}",
                url,
                controllerName,
                actionName,
                actionMethodInfo
            ));
            return this;
        }

        /// <summary>
        /// Changes only the newest route; with no route added yet the call does nothing and still
        /// returns this. The other single-route setters below follow the same rule.
        /// </summary>
        public ControllerRouteFluent<TController> NeedHttpGet(bool required = true) {
            if(_routes.Any())
                _routes.Last().NeedHttpGet(required);
            return this;
        }

        public ControllerRouteFluent<TController> NeedHttpPost(bool required = true) {
            if(_routes.Any())
                _routes.Last().NeedHttpPost(required);
            return this;
        }

        public ControllerRouteFluent<TController> NeedHttpPut(bool required = true) {
            if(_routes.Any())
                _routes.Last().NeedHttpPut(required);
            return this;
        }

        public ControllerRouteFluent<TController> NeedHttpDelete(bool required = true) {
            if(_routes.Any())
                _routes.Last().NeedHttpDelete(required);
            return this;
        }

        public ControllerRouteFluent<TController> WithBody(bool required = true) {
            if(_routes.Any())
                _routes.Last().WithBody(required);
            return this;
        }

        public ControllerRouteFluent<TController> WithDefaults(object defaults) {
            if(_routes.Any())
                _routes.Last().WithDefaults(defaults);
            return this;
        }

        public ControllerRouteFluent<TController> WithConstraints(object constraints) {
            if(_routes.Any())
                _routes.Last().WithConstraints(constraints);
            return this;
        }

        public ControllerRouteFluent<TController> WithNamespaces(string[] namespaces) {
            if(_routes.Any())
                _routes.Last().WithNamespaces(namespaces);
            return this;
        }

        public ControllerRouteFluent<TController> NeedSecurityKey(string securityKeyName) {
            if(_routes.Any())
                _routes.Last().NeedSecurityKey(securityKeyName);
            return this;
        }

        public ControllerRouteFluent<TController> WithDataTokens(object dataTokens) {
            if(_routes.Any())
                _routes.Last().WithDataTokens(dataTokens);
            return this;
        }

        /// <summary>
        /// Hands the newest RouteFluent to the callback, for settings that have no setter here; the
        /// callback is not run when no route exists.
        /// </summary>
        public ControllerRouteFluent<TController> WithDelegate(Action<RouteFluent> routeFluentAction) {
            if(_routes.Any())
                routeFluentAction(_routes.Last());
            return this;
        }

        public ControllerRouteFluent<TController> ForbidForReadonly(bool value = true) {
            if(_routes.Any())
                _routes.Last().ForbidForReadonly(value);
            return this;
        }

        /// <summary>
        /// Applies to every route already in the list; routes added after this call are untouched.
        /// </summary>
        public ControllerRouteFluent<TController> NeedHttpGet_All(bool required = true) {
            _routes.ForEach(x => x.NeedHttpGet(required));
            return this;
        }

        public ControllerRouteFluent<TController> NeedHttpPost_All(bool required = true) {
            _routes.ForEach(x => x.NeedHttpPost(required));
            return this;
        }

        public ControllerRouteFluent<TController> WithDefaults_All(object defaults) {
            _routes.ForEach(x => x.WithDefaults(defaults));
            return this;
        }

        public ControllerRouteFluent<TController> WithConstraints_All(object constraints) {
            _routes.ForEach(x => x.WithConstraints(constraints));
            return this;
        }

        public ControllerRouteFluent<TController> WithNamespaces_All(string[] namespaces) {
            _routes.ForEach(x => x.WithNamespaces(namespaces));
            return this;
        }

        public ControllerRouteFluent<TController> NeedSecurityKey_All(string securityKeyName) {
            _routes.ForEach(x => x.NeedSecurityKey(securityKeyName));
            return this;
        }

        public ControllerRouteFluent<TController> WithDataTokens_All(object dataTokens) {
            _routes.ForEach(x => x.WithDataTokens(dataTokens));
            return this;
        }

        /// <summary>
        /// Runs the callback once per registered route, oldest first.
        /// </summary>
        public ControllerRouteFluent<TController> WithDelegate_All(Action<RouteFluent> routeFluentAction) {
            _routes.ForEach(x => routeFluentAction(x));
            return this;
        }
    }
}
