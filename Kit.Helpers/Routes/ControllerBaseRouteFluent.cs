/*
 * Registers MVC routes for one controller type and picks each action through a method-group lambda
 * instead of a string name. Every typed overload passes its expression to AddRouteLambda. That
 * method works out the controller name and the MethodInfo, adds the route to the shared route
 * builder and keeps the returned RouteFluent in an ordered list. The setting methods then work on
 * that list: the plain forms change only the last route added, and the _All forms change every
 * route added so far on this instance. Calls must therefore come as register, then configure,
 * because a setting given before any route, or an _All call made before later routes, never
 * reaches them.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace Kit.Helpers.Routes
{
    /// <summary>
    /// Bound to one controller type through TController, so every route made by an instance targets
    /// that controller. The interface's type argument is this class itself, so each chained call
    /// returns the concrete fluent type and the typed overloads stay reachable.
    /// </summary>
    public class ControllerBaseRouteFluent<TController> : IEndPointFluent<ControllerBaseRouteFluent<TController>> where TController : ControllerBase
    {
        /// <summary>
        /// Route builder shared with the caller; each AddRouteLambda call adds its route here at
        /// once, not at some later build step.
        /// </summary>
        readonly Microsoft.AspNetCore.Routing.IRouteBuilder _routeTable;
        /// <summary>
        /// Routes made by this instance, in registration order; the single-route settings rely on
        /// that order through Last().
        /// </summary>
        private readonly List<RouteFluent> _routes;
        /// <summary>
        /// Starts with an empty route list, so every setting method is a no-op until an action has
        /// been registered.
        /// </summary>
        public ControllerBaseRouteFluent(Microsoft.AspNetCore.Routing.IRouteBuilder routeTable)
        {
            _routeTable = routeTable;
            _routes = new List<RouteFluent>();
        }

        /// <summary>
        /// Turns a method-group lambda into a route: it derives the controller and action names,
        /// registers the route and records it. The lambda is only inspected and never compiled or
        /// invoked, so no controller instance is created.
        /// </summary>
        private void AddRouteLambda(string url, LambdaExpression actionSelector)
        {
            // Takes the name from the generic type, not from the lambda, so the route always
            // targets TController even if the selected method is inherited.
            var controllerName = typeof(TController).Name;
            // Removes a trailing "Controller" in any letter case, e.g. "HomeController" (14 chars)
            // keeps the first 14 - 10 = 4 chars, giving "Home". The length check keeps a type
            // named exactly "Controller" unchanged instead of reducing it to an empty string.
            if (controllerName.EndsWith(nameof(Controller), StringComparison.OrdinalIgnoreCase) && controllerName.Length > nameof(Controller).Length)
                controllerName = controllerName.Remove(controllerName.Length - nameof(Controller).Length, nameof(Controller).Length);

            // Relies on the tree the compiler builds for a method-group conversion such as c =>
            // c.Index: a conversion whose operand is a CreateDelegate call made on a constant
            // MethodInfo. Any other lambda shape fails one of these direct casts with
            // InvalidCastException at registration time.
            var actionExpression = (UnaryExpression)actionSelector.Body;
            var methodInfoExpression = (MethodCallExpression)actionExpression.Operand;
            var methodInfoMember = (ConstantExpression)methodInfoExpression.Object;
            // The MethodInfo is passed on with the names, so overloads that share a name can still
            // be told apart by their exact method.
            var methodInfo = (System.Reflection.MethodInfo)methodInfoMember.Value;
            var name = methodInfo.Name;

            // The GUID makes every route name unique. Registering the same action twice, or two
            // overloads named alike, gives names such as "Home_Index_<guid1>" and
            // "Home_Index_<guid2>" rather than a name clash.
            _routes.Add(_routeTable.AddRoute($"{controllerName}_{name}_{Guid.NewGuid()}", url, controllerName, name, methodInfo));
        }

        /// <summary>
        /// The delegate types exist only to give the selector a shape: their arity and return type
        /// decide which controller methods the lambda may name. The N in GenericResultNDelegate is
        /// the number of action parameters, from zero to five.
        /// </summary>
        public delegate TResult GenericResult0Delegate<TResult>();

        /// <summary>
        /// Accepts any action with no parameters, whatever its return type; TResult is normally
        /// inferred from the selected method.
        /// </summary>
        public ControllerBaseRouteFluent<TController> GenericAction<TResult>(string url, Expression<Func<TController, GenericResult0Delegate<TResult>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public delegate TResult GenericResult1Delegate<TResult, TInput1>(TInput1 input1);

        /// <summary>
        /// Each further overload adds one parameter type. An action with more than five parameters
        /// has no overload and cannot be registered through this class.
        /// </summary>
        public ControllerBaseRouteFluent<TController> GenericAction<TResult, TInput1>(string url, Expression<Func<TController, GenericResult1Delegate<TResult, TInput1>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public delegate TResult GenericResult2Delegate<TResult, TInput1, TInput2>(TInput1 input1, TInput2 input2);

        public ControllerBaseRouteFluent<TController> GenericAction<TResult, TInput1, TInput2>(string url, Expression<Func<TController, GenericResult2Delegate<TResult, TInput1, TInput2>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public delegate TResult GenericResult3Delegate<TResult, TInput1, TInput2, TInput3>(TInput1 input1, TInput2 input2, TInput3 input3);

        public ControllerBaseRouteFluent<TController> GenericAction<TResult, TInput1, TInput2, TInput3>(string url, Expression<Func<TController, GenericResult3Delegate<TResult, TInput1, TInput2, TInput3>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public delegate TResult GenericResult4Delegate<TResult, TInput1, TInput2, TInput3, TInput4>(TInput1 input1, TInput2 input2, TInput3 input3, TInput4 input4);

        public ControllerBaseRouteFluent<TController> GenericAction<TResult, TInput1, TInput2, TInput3, TInput4>(string url, Expression<Func<TController, GenericResult4Delegate<TResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public delegate TResult GenericResult5Delegate<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>(TInput1 input1, TInput2 input2, TInput3 input3, TInput4 input4, TInput5 input5);

        public ControllerBaseRouteFluent<TController> GenericAction<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>(string url, Expression<Func<TController, GenericResult5Delegate<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        /// <summary>
        /// Fixes the result to JsonResult so that only JSON-returning actions compile. Because
        /// method-group conversion allows covariant reference returns, a method returning a
        /// subclass of JsonResult is accepted as well.
        /// </summary>
        public ControllerBaseRouteFluent<TController> JsonAction(string url, Expression<Func<TController, GenericResult0Delegate<JsonResult>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> JsonAction<TInput1>(string url, Expression<Func<TController, GenericResult1Delegate<JsonResult, TInput1>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> JsonAction<TInput1, TInput2>(string url, Expression<Func<TController, GenericResult2Delegate<JsonResult, TInput1, TInput2>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> JsonAction<TInput1, TInput2, TInput3>(string url, Expression<Func<TController, GenericResult3Delegate<JsonResult, TInput1, TInput2, TInput3>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> JsonAction<TInput1, TInput2, TInput3, TInput4>(string url, Expression<Func<TController, GenericResult4Delegate<JsonResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> JsonAction<TInput1, TInput2, TInput3, TInput4, TInput5>(string url, Expression<Func<TController, GenericResult5Delegate<JsonResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        /// <summary>
        /// Same pattern with EmptyResult as the required return type; the result type only narrows
        /// the choice at compile time, and registration is the same as for every other overload.
        /// </summary>
        public ControllerBaseRouteFluent<TController> EmptyAction(string url, Expression<Func<TController, GenericResult0Delegate<EmptyResult>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> EmptyAction<TInput1>(string url, Expression<Func<TController, GenericResult1Delegate<EmptyResult, TInput1>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> EmptyAction<TInput1, TInput2>(string url, Expression<Func<TController, GenericResult2Delegate<EmptyResult, TInput1, TInput2>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> EmptyAction<TInput1, TInput2, TInput3>(string url, Expression<Func<TController, GenericResult3Delegate<EmptyResult, TInput1, TInput2, TInput3>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> EmptyAction<TInput1, TInput2, TInput3, TInput4>(string url, Expression<Func<TController, GenericResult4Delegate<EmptyResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> EmptyAction<TInput1, TInput2, TInput3, TInput4, TInput5>(string url, Expression<Func<TController, GenericResult5Delegate<EmptyResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        /// <summary>
        /// Requires ContentResult as the return type, with zero to five parameters as in the other
        /// families.
        /// </summary>
        public ControllerBaseRouteFluent<TController> ContentAction(string url, Expression<Func<TController, GenericResult0Delegate<ContentResult>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ContentAction<TInput1>(string url, Expression<Func<TController, GenericResult1Delegate<ContentResult, TInput1>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ContentAction<TInput1, TInput2>(string url, Expression<Func<TController, GenericResult2Delegate<ContentResult, TInput1, TInput2>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ContentAction<TInput1, TInput2, TInput3>(string url, Expression<Func<TController, GenericResult3Delegate<ContentResult, TInput1, TInput2, TInput3>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ContentAction<TInput1, TInput2, TInput3, TInput4>(string url, Expression<Func<TController, GenericResult4Delegate<ContentResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ContentAction<TInput1, TInput2, TInput3, TInput4, TInput5>(string url, Expression<Func<TController, GenericResult5Delegate<ContentResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        /// <summary>
        /// Requires PartialViewResult as the return type; the route itself is registered the same
        /// way as every other action.
        /// </summary>
        public ControllerBaseRouteFluent<TController> PartialViewAction(string url, Expression<Func<TController, GenericResult0Delegate<PartialViewResult>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> PartialViewAction<TInput1>(string url, Expression<Func<TController, GenericResult1Delegate<PartialViewResult, TInput1>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> PartialViewAction<TInput1, TInput2>(string url, Expression<Func<TController, GenericResult2Delegate<PartialViewResult, TInput1, TInput2>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> PartialViewAction<TInput1, TInput2, TInput3>(string url, Expression<Func<TController, GenericResult3Delegate<PartialViewResult, TInput1, TInput2, TInput3>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> PartialViewAction<TInput1, TInput2, TInput3, TInput4>(string url, Expression<Func<TController, GenericResult4Delegate<PartialViewResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> PartialViewAction<TInput1, TInput2, TInput3, TInput4, TInput5>(string url, Expression<Func<TController, GenericResult5Delegate<PartialViewResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        /// <summary>
        /// Widest family: any action whose declared return type is IActionResult, or a reference
        /// type implementing it such as ViewResult, converts to this delegate.
        /// </summary>
        public ControllerBaseRouteFluent<TController> ActionAction(string url, Expression<Func<TController, GenericResult0Delegate<IActionResult>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ActionAction<TInput1>(string url, Expression<Func<TController, GenericResult1Delegate<IActionResult, TInput1>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ActionAction<TInput1, TInput2>(string url, Expression<Func<TController, GenericResult2Delegate<IActionResult, TInput1, TInput2>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ActionAction<TInput1, TInput2, TInput3>(string url, Expression<Func<TController, GenericResult3Delegate<IActionResult, TInput1, TInput2, TInput3>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ActionAction<TInput1, TInput2, TInput3, TInput4>(string url, Expression<Func<TController, GenericResult4Delegate<IActionResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        public ControllerBaseRouteFluent<TController> ActionAction<TInput1, TInput2, TInput3, TInput4, TInput5>(string url, Expression<Func<TController, GenericResult5Delegate<IActionResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector)
        {
            AddRouteLambda(url, actionSelector);
            return this;
        }

        /// <summary>
        /// Changes only the route registered just before this call, so it must follow the action it
        /// belongs to. With no route registered yet it quietly does nothing.
        /// </summary>
        public ControllerBaseRouteFluent<TController> NeedHttpGet(bool required = true)
        {
            if (_routes.Any())
                _routes.Last().NeedHttpGet(required);
            return this;
        }

        /// <summary>
        /// Same last-route rule as NeedHttpGet. Both can be applied to one route, and passing false
        /// hands the flag through as not required.
        /// </summary>
        public ControllerBaseRouteFluent<TController> NeedHttpPost(bool required = true)
        {
            if (_routes.Any())
                _routes.Last().NeedHttpPost(required);
            return this;
        }

        /// <summary>
        /// Forwards the defaults object to the latest route only; earlier routes keep their own
        /// settings.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithDefaults(object defaults)
        {
            if (_routes.Any())
                _routes.Last().WithDefaults(defaults);
            return this;
        }

        /// <summary>
        /// Constraints go to the latest route only, and with no route yet they are dropped without
        /// an error.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithConstraints(object constraints)
        {
            if (_routes.Any())
                _routes.Last().WithConstraints(constraints);
            return this;
        }

        /// <summary>
        /// The namespaces array is passed on as given to the latest route.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithNamespaces(string[] namespaces)
        {
            if (_routes.Any())
                _routes.Last().WithNamespaces(namespaces);
            return this;
        }

        /// <summary>
        /// The key name reaches only the latest route. To give every route the same key, call
        /// NeedSecurityKey_All after registering them all.
        /// </summary>
        public ControllerBaseRouteFluent<TController> NeedSecurityKey(string securityKeyName)
        {
            if (_routes.Any())
                _routes.Last().NeedSecurityKey(securityKeyName);
            return this;
        }

        /// <summary>
        /// Data tokens are applied to the latest route only, under the same empty-list rule as the
        /// other settings.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithDataTokens(object dataTokens)
        {
            if (_routes.Any())
                _routes.Last().WithDataTokens(dataTokens);
            return this;
        }

        /// <summary>
        /// Hands the latest RouteFluent to caller code for settings that have no method of their
        /// own here. The delegate is not invoked at all when no route exists.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithDelegate(Action<RouteFluent> routeFluentAction)
        {
            if (_routes.Any())
                routeFluentAction.Invoke(_routes.Last());
            return this;
        }

        /// <summary>
        /// Applies to every route registered so far on this instance, not to routes added
        /// afterwards. On an empty list it does nothing.
        /// </summary>
        public ControllerBaseRouteFluent<TController> NeedHttpGet_All(bool required = true)
        {
            _routes.ForEach(x => x.NeedHttpGet(required));
            return this;
        }

        public ControllerBaseRouteFluent<TController> NeedHttpPost_All(bool required = true)
        {
            _routes.ForEach(x => x.NeedHttpPost(required));
            return this;
        }

        /// <summary>
        /// The same defaults object is given to every route; each route receives the same
        /// reference.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithDefaults_All(object defaults)
        {
            _routes.ForEach(x => x.WithDefaults(defaults));
            return this;
        }

        public ControllerBaseRouteFluent<TController> WithConstraints_All(object constraints)
        {
            _routes.ForEach(x => x.WithConstraints(constraints));
            return this;
        }

        /// <summary>
        /// Gives every route registered so far the same namespaces array.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithNamespaces_All(string[] namespaces)
        {
            _routes.ForEach(x => x.WithNamespaces(namespaces));
            return this;
        }

        /// <summary>
        /// Stamps the same key name on all routes added so far. Routes registered after this call
        /// need it set again.
        /// </summary>
        public ControllerBaseRouteFluent<TController> NeedSecurityKey_All(string securityKeyName)
        {
            _routes.ForEach(x => x.NeedSecurityKey(securityKeyName));
            return this;
        }

        public ControllerBaseRouteFluent<TController> WithDataTokens_All(object dataTokens)
        {
            _routes.ForEach(x => x.WithDataTokens(dataTokens));
            return this;
        }

        /// <summary>
        /// Invokes the delegate once per route in registration order, so the delegate sees the
        /// earliest route first.
        /// </summary>
        public ControllerBaseRouteFluent<TController> WithDelegate_All(Action<RouteFluent> routeFluentAction)
        {
            _routes.ForEach(x => routeFluentAction.Invoke(x));
            return this;
        }

    }
}
