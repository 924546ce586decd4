/*
 * Offers PartialViewAction and PartialViewActionAsync for actions returning PartialViewResult,
 * with zero to five parameters. Each fixes TResult of the GenericResult delegates to
 * PartialViewResult and passes the selector to AddRouteLambda, which reads only the method's name
 * and MethodInfo. The declared result type is the only thing separating these overloads from the
 * view family.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Html;

namespace Kit.Helpers.Routes {
    public partial class ControllerRouteFluent<TController> {
        /// <summary>
        /// Fits a parameterless action declared to return PartialViewResult or a subclass; an
        /// action returning ViewResult does not, as neither class derives from the other.
        /// </summary>
        public ControllerRouteFluent<TController> PartialViewAction(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0Delegate<PartialViewResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async form; the action must be declared to return Task&lt;PartialViewResult&gt; exactly,
        /// since Task&lt;T&gt; has no variance.
        /// </summary>
        public ControllerRouteFluent<TController> PartialViewActionAsync(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0DelegateAsync<PartialViewResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// One-parameter form; the action's parameter must accept a TInput1 value.
        /// </summary>
        public ControllerRouteFluent<TController> PartialViewAction<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1Delegate<PartialViewResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> PartialViewActionAsync<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1DelegateAsync<PartialViewResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Two parameters, in the action's declared order.
        /// </summary>
        public ControllerRouteFluent<TController> PartialViewAction<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2Delegate<PartialViewResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> PartialViewActionAsync<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2DelegateAsync<PartialViewResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Three-parameter form with the same return rule.
        /// </summary>
        public ControllerRouteFluent<TController> PartialViewAction<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3Delegate<PartialViewResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> PartialViewActionAsync<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3DelegateAsync<PartialViewResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> PartialViewAction<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4Delegate<PartialViewResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> PartialViewActionAsync<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4DelegateAsync<PartialViewResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Five parameters, the largest shape offered.
        /// </summary>
        public ControllerRouteFluent<TController> PartialViewAction<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5Delegate<PartialViewResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async five-parameter form; the action must return Task&lt;PartialViewResult&gt;.
        /// </summary>
        public ControllerRouteFluent<TController> PartialViewActionAsync<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5DelegateAsync<PartialViewResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
    }
}
