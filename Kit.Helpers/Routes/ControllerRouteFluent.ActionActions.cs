/*
 * Offers ActionAction and ActionActionAsync for actions typed against IActionResult, with zero to
 * five parameters. Each fixes TResult of the GenericResult delegates to IActionResult and forwards
 * the selector to AddRouteLambda, which uses only the method's name and MethodInfo. The sync forms
 * accept the widest range of actions of all the families, while the async forms stay strict.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Html;

namespace Kit.Helpers.Routes {
    public partial class ControllerRouteFluent<TController> {
        /// <summary>
        /// Fits any parameterless action whose return type is a reference type implementing
        /// IActionResult, e.g. one returning ViewResult or JsonResult, because method-group
        /// conversion lets the return widen.
        /// </summary>
        public ControllerRouteFluent<TController> ActionAction(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0Delegate<IActionResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async form; it needs Task&lt;IActionResult&gt; exactly, so an action declared
        /// Task&lt;ViewResult&gt; must use ViewActionAsync.
        /// </summary>
        public ControllerRouteFluent<TController> ActionActionAsync(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0DelegateAsync<IActionResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// One-parameter form; TInput1 is what the action's parameter accepts.
        /// </summary>
        public ControllerRouteFluent<TController> ActionAction<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1Delegate<IActionResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ActionActionAsync<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1DelegateAsync<IActionResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Two parameters, matched in the action's declared order.
        /// </summary>
        public ControllerRouteFluent<TController> ActionAction<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2Delegate<IActionResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ActionActionAsync<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2DelegateAsync<IActionResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Three-parameter form under the same widening rule.
        /// </summary>
        public ControllerRouteFluent<TController> ActionAction<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3Delegate<IActionResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ActionActionAsync<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3DelegateAsync<IActionResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ActionAction<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4Delegate<IActionResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> ActionActionAsync<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4DelegateAsync<IActionResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Five parameters, the most these overloads support.
        /// </summary>
        public ControllerRouteFluent<TController> ActionAction<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5Delegate<IActionResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async five-parameter form; the action must return Task&lt;IActionResult&gt;.
        /// </summary>
        public ControllerRouteFluent<TController> ActionActionAsync<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5DelegateAsync<IActionResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
    }
}
