/*
 * Offers ContentAction and ContentActionAsync for actions returning ContentResult, with zero to
 * five parameters. Each fixes TResult of the GenericResult delegates to ContentResult and forwards
 * the selector to AddRouteLambda, which builds the route from the method's name and MethodInfo
 * alone. The result type only decides which actions the selector can name.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Html;

namespace Kit.Helpers.Routes {
    public partial class ControllerRouteFluent<TController> {
        /// <summary>
        /// Fits a parameterless action declared to return ContentResult or a subclass; an action
        /// declared with a wider type such as IActionResult or ActionResult does not.
        /// </summary>
        public ControllerRouteFluent<TController> ContentAction(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0Delegate<ContentResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async form; the action must be declared to return Task&lt;ContentResult&gt; exactly,
        /// because Task&lt;T&gt; is not covariant.
        /// </summary>
        public ControllerRouteFluent<TController> ContentActionAsync(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0DelegateAsync<ContentResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// One-parameter form; TInput1 is the type the action's parameter accepts.
        /// </summary>
        public ControllerRouteFluent<TController> ContentAction<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1Delegate<ContentResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ContentActionAsync<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1DelegateAsync<ContentResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Two parameters, taken in the order the action declares them.
        /// </summary>
        public ControllerRouteFluent<TController> ContentAction<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2Delegate<ContentResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ContentActionAsync<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2DelegateAsync<ContentResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Three-parameter form with the same return rule.
        /// </summary>
        public ControllerRouteFluent<TController> ContentAction<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3Delegate<ContentResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ContentActionAsync<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3DelegateAsync<ContentResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ContentAction<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4Delegate<ContentResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ContentActionAsync<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4DelegateAsync<ContentResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Five parameters, the upper limit of these overloads.
        /// </summary>
        public ControllerRouteFluent<TController> ContentAction<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5Delegate<ContentResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async five-parameter form returning Task&lt;ContentResult&gt;.
        /// </summary>
        public ControllerRouteFluent<TController> ContentActionAsync<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5DelegateAsync<ContentResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
    }
}
