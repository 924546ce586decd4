/*
 * Offers JsonAction and JsonActionAsync for actions that return JsonResult, with zero to five
 * parameters. Each is built on the GenericResult delegates with TResult fixed to JsonResult and
 * hands the selector straight to AddRouteLambda. Only the method's name and MethodInfo go into the
 * route; the return type only limits which actions compile.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Html;

namespace Kit.Helpers.Routes {
    public partial class ControllerRouteFluent<TController> {
        /// <summary>
        /// Fits a parameterless action returning JsonResult or a class derived from it; an action
        /// declared to return IActionResult does not fit, whatever it returns at run time.
        /// </summary>
        public ControllerRouteFluent<TController> JsonAction(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0Delegate<JsonResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Async form; the action must be declared to return Task&lt;JsonResult&gt; exactly, since
        /// Task&lt;T&gt; has no variance.
        /// </summary>
        public ControllerRouteFluent<TController> JsonActionAsync(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult0DelegateAsync<JsonResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// For an action Get(int id) the call reads JsonAction&lt;int&gt;(url, c =&gt; c.Get), with
        /// TInput1 set to the parameter's type.
        /// </summary>
        public ControllerRouteFluent<TController> JsonAction<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1Delegate<JsonResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> JsonActionAsync<TInput1>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult1DelegateAsync<JsonResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Two parameters, in the order the action declares them.
        /// </summary>
        public ControllerRouteFluent<TController> JsonAction<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2Delegate<JsonResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> JsonActionAsync<TInput1, TInput2>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult2DelegateAsync<JsonResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Three-parameter form; the sync and async variants differ only in the wrapped return
        /// type.
        /// </summary>
        public ControllerRouteFluent<TController> JsonAction<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3Delegate<JsonResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> JsonActionAsync<TInput1, TInput2, TInput3>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult3DelegateAsync<JsonResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> JsonAction<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4Delegate<JsonResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> JsonActionAsync<TInput1, TInput2, TInput3, TInput4>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult4DelegateAsync<JsonResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Largest synchronous JSON form, five parameters.
        /// </summary>
        public ControllerRouteFluent<TController> JsonAction<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5Delegate<JsonResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Largest async JSON form: five parameters, returning Task&lt;JsonResult&gt;.
        /// </summary>
        public ControllerRouteFluent<TController> JsonActionAsync<TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            System.Linq.Expressions.Expression<Func<TController, GenericResult5DelegateAsync<JsonResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
    }
}
