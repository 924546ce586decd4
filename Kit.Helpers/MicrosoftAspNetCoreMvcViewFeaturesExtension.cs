/*
 * Gives a CSS class name for a form field based on its model-state validation result, for use in a
 * view's class attribute.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Kit.Helpers
{
    public static class MicrosoftAspNetCoreMvcViewFeaturesExtension
    {
        /// <summary>
        /// Возвращает представляет класс в строку, соответствующую состоянию валидации данных формы.
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression"></param>
        /// <param name="classNameValid">Класс подтвержденного поля.</param>
        /// <param name="classNameInvalid">Класс не подтвержденного или ошибочного поля.</param>
        /// <returns></returns>
        public static IHtmlContent ValidationClassFor<TModel, TResult>(this IHtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TResult>> expression, string classNameValid = "is-valid", string classNameInvalid = "is-invalid")
        {
            ArgumentNullException.ThrowIfNull(expression, nameof(expression));

            // The whole member path is used, with the view's html field prefix in front. So
            // m => m.Address.City looks up the ModelState entry "Address.City".
            var memberName = GetMemberName(expression);

            var modelState = htmlHelper.ViewData.ModelState[htmlHelper.ViewData.TemplateInfo.GetFullHtmlFieldName(memberName)];
            // A field with no ModelState entry is treated as Unvalidated.
            var validationState = modelState?.ValidationState ?? ModelValidationState.Unvalidated;

            // Invalid gives classNameInvalid (is-invalid by default) and Valid gives
            // classNameValid (is-valid by default). Unvalidated and Skipped fall through to an
            // empty string.
            switch (validationState)
            {
                case ModelValidationState.Invalid:
                    return htmlHelper.Raw(classNameInvalid);
                case ModelValidationState.Valid:
                    return htmlHelper.Raw(classNameValid);
            }

            return htmlHelper.Raw(string.Empty);
        }


        /// <summary>
        /// Accepts a member access, or one wrapped in a conversion such as the Convert node that
        /// appears when TResult is object, and gives its dotted path. Anything else, such as a
        /// method call, throws ArgumentException.
        /// </summary>
        private static string GetMemberName<TModel, TResult>(Expression<Func<TModel, TResult>> expression)
        {
            if (expression.Body is MemberExpression memberExpression)
            {
                return GetMemberPath(memberExpression);
            }

            if (expression.Body is UnaryExpression unaryExpression && unaryExpression.Operand is MemberExpression operand)
            {
                return GetMemberPath(operand);
            }

            throw new ArgumentException("Выражение должно представлять доступ к полю или свойству.", nameof(expression));
        }

        private static string GetMemberPath(MemberExpression member) =>
            member.Expression is MemberExpression parent ? GetMemberPath(parent) + "." + member.Member.Name : member.Member.Name;
    }
}
