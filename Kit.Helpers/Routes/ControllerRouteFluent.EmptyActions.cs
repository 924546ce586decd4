/*
 * Offers EmptyAction and EmptyActionAsync for actions returning EmptyResult, with zero to five
 * parameters. Each fixes TResult of the GenericResult delegates to EmptyResult and forwards the
 * selector to AddRouteLambda, which uses only the method's name and MethodInfo. The return type
 * serves only as a compile-time filter on which actions can be chosen.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Html;

namespace Kit.Helpers.Routes {
    public partial class ControllerRouteFluent<TController> {
        /// <summary>
        /// Fits a parameterless action declared to return EmptyResult or a subclass; a method
        /// declared void or returning IActionResult does not convert to this delegate.
        /// </summary>
        public ControllerRouteFluent<TController> EmptyAction(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0Delegate<EmptyResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async form; the action must be declared to return Task&lt;EmptyResult&gt;, and a plain
        /// Task does not fit.
        /// </summary>
        public ControllerRouteFluent<TController> EmptyActionAsync(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0DelegateAsync<EmptyResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// One-parameter form; the action's parameter must accept a TInput1 argument.
        /// </summary>
        public ControllerRouteFluent<TController> EmptyAction<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1Delegate<EmptyResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> EmptyActionAsync<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1DelegateAsync<EmptyResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Two parameters, matched in the action's declared order.
        /// </summary>
        public ControllerRouteFluent<TController> EmptyAction<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2Delegate<EmptyResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> EmptyActionAsync<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2DelegateAsync<EmptyResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Three-parameter form, same return rule as above.
        /// </summary>
        public ControllerRouteFluent<TController> EmptyAction<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3Delegate<EmptyResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> EmptyActionAsync<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3DelegateAsync<EmptyResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> EmptyAction<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4Delegate<EmptyResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> EmptyActionAsync<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4DelegateAsync<EmptyResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Five parameters, the most any family supports.
        /// </summary>
        public ControllerRouteFluent<TController> EmptyAction<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5Delegate<EmptyResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async five-parameter form; the action must return Task&lt;EmptyResult&gt;.
        /// </summary>
        public ControllerRouteFluent<TController> EmptyActionAsync<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5DelegateAsync<EmptyResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
    }
}
