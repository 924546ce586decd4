/*
 * Declares delegate shapes with zero to five parameters, each in a sync form returning TResult and
 * an async form returning Task<TResult>, and the GenericAction and GenericActionAsync overloads
 * that take a selector of that shape. A selector such as c => c.Save is a method group converted
 * to the delegate, so the compiler checks the action's parameters and return type before
 * AddRouteLambda runs. The other typed families fix TResult to one MVC result type and reuse these
 * delegates.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace Kit.Helpers.Routes {
    public partial class ControllerRouteFluent<TController> {
        /// <summary>
        /// Registers a parameterless synchronous action. Its return type only has to convert to
        /// TResult: a method returning ViewResult fits TResult of IActionResult, because
        /// method-group conversion lets a reference-type return widen.
        /// </summary>
        public ControllerRouteFluent<TController> GenericAction<TResult>(
            string url,
            Expression<Func<TController, GenericResult0Delegate<TResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// The async form needs Task&lt;TResult&gt; exactly. Task&lt;T&gt; is a class without
        /// variance, so a method returning Task&lt;ViewResult&gt; does not fit
        /// Task&lt;IActionResult&gt;, and a ValueTask result does not fit at all.
        /// </summary>
        public delegate Task<TResult> GenericResult0DelegateAsync<TResult>();
        /// <summary>
        /// Serves only as the target type of the method-group conversion; the route code reads the
        /// MethodInfo and never invokes the delegate.
        /// </summary>
        public delegate TResult GenericResult0Delegate<TResult>();
        public ControllerRouteFluent<TController> GenericActionAsync<TResult>(
            string url,
            Expression<Func<TController, GenericResult0DelegateAsync<TResult>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// One-parameter form. A reference-type parameter on the action may be wider than TInput1,
        /// so an action taking object fits TInput1 of string.
        /// </summary>
        public ControllerRouteFluent<TController> GenericAction<TResult, TInput1>(
            string url,
            Expression<Func<TController, GenericResult1Delegate<TResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public delegate Task<TResult> GenericResult1DelegateAsync<TResult, TInput1>(TInput1 input1);
        public delegate TResult GenericResult1Delegate<TResult, TInput1>(TInput1 input1);
        public ControllerRouteFluent<TController> GenericActionAsync<TResult, TInput1>(
            string url,
            Expression<Func<TController, GenericResult1DelegateAsync<TResult, TInput1>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Two parameters, matched to the action's parameters in declared order.
        /// </summary>
        public ControllerRouteFluent<TController> GenericAction<TResult, TInput1, TInput2>(
            string url,
            Expression<Func<TController, GenericResult2Delegate<TResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public delegate Task<TResult> GenericResult2DelegateAsync<TResult, TInput1, TInput2>(TInput1 input1, TInput2 input2);
        public delegate TResult GenericResult2Delegate<TResult, TInput1, TInput2>(TInput1 input1, TInput2 input2);
        public ControllerRouteFluent<TController> GenericActionAsync<TResult, TInput1, TInput2>(
            string url,
            Expression<Func<TController, GenericResult2DelegateAsync<TResult, TInput1, TInput2>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Three-parameter form, bound by the same conversion rules as the smaller ones.
        /// </summary>
        public ControllerRouteFluent<TController> GenericAction<TResult, TInput1, TInput2, TInput3>(
            string url,
            Expression<Func<TController, GenericResult3Delegate<TResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public delegate Task<TResult> GenericResult3DelegateAsync<TResult, TInput1, TInput2, TInput3>(TInput1 input1, TInput2 input2, TInput3 input3);
        public delegate TResult GenericResult3Delegate<TResult, TInput1, TInput2, TInput3>(TInput1 input1, TInput2 input2, TInput3 input3);
        public ControllerRouteFluent<TController> GenericActionAsync<TResult, TInput1, TInput2, TInput3>(
            string url,
            Expression<Func<TController, GenericResult3DelegateAsync<TResult, TInput1, TInput2, TInput3>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public ControllerRouteFluent<TController> GenericAction<TResult, TInput1, TInput2, TInput3, TInput4>(
            string url,
            Expression<Func<TController, GenericResult4Delegate<TResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public delegate Task<TResult> GenericResult4DelegateAsync<TResult, TInput1, TInput2, TInput3, TInput4>(TInput1 input1, TInput2 input2, TInput3 input3, TInput4 input4);
        public delegate TResult GenericResult4Delegate<TResult, TInput1, TInput2, TInput3, TInput4>(TInput1 input1, TInput2 input2, TInput3 input3, TInput4 input4);
        public ControllerRouteFluent<TController> GenericActionAsync<TResult, TInput1, TInput2, TInput3, TInput4>(
            string url,
            Expression<Func<TController, GenericResult4DelegateAsync<TResult, TInput1, TInput2, TInput3, TInput4>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        /// <summary>
        /// Five parameters is the largest shape offered; an action with more has no matching
        /// overload in any family.
        /// </summary>
        public ControllerRouteFluent<TController> GenericAction<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            Expression<Func<TController, GenericResult5Delegate<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
        public delegate Task<TResult> GenericResult5DelegateAsync<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>(TInput1 input1, TInput2 input2, TInput3 input3, TInput4 input4, TInput5 input5);
        public delegate TResult GenericResult5Delegate<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>(TInput1 input1, TInput2 input2, TInput3 input3, TInput4 input4, TInput5 input5);
        /// <summary>
        /// Async five-parameter form, with the same exact Task&lt;TResult&gt; rule as the
        /// parameterless async one.
        /// </summary>
        public ControllerRouteFluent<TController> GenericActionAsync<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>(
            string url,
            Expression<Func<TController, GenericResult5DelegateAsync<TResult, TInput1, TInput2, TInput3, TInput4, TInput5>>> actionSelector
        ) => AddRouteLambda(url, actionSelector);
    }
}
