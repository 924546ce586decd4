/*
 * Builds links that carry the user's token and the iframe event name from page to page. Each
 * ActionWithExtraData overload calls the matching IUrlHelper.Action and passes the result to
 * TryAddExtraData. The generic overload instead gets its base URL from
 * SystemWebMvcExtensions.Action using an action selector expression. TryAddExtraData takes the
 * token from the shared static FuncGetUserToken delegate and the event name from the current
 * request, then writes each into the query string through SetQueryParam. Until FuncGetUserToken is
 * assigned, links get no token. FillLayoutModel is a separate helper that fills a layout model
 * from the controller's context.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Routing;

using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace Kit.Helpers
{
    public static class UrlHelperExtensions
    {
        /// <summary>
        /// Событие позволяет запросить у пользователя строку с токеном
        /// </summary>
        public static Func<string> FuncGetUserToken { get; set; }

        /// <summary>
        /// Returns the same instance it was given. A null model comes back unchanged. Otherwise the
        /// model's Fill receives the controller's HttpContext and ControllerContext, reached
        /// through the LayoutModel base type.
        /// </summary>
        public static TModel FillLayoutModel<TModel>(this Controller controller, TModel model)
            where TModel : LayoutModel
        {
            if (model == null) return model;
            model.Fill(controller.HttpContext, controller.ControllerContext);
            return model;
        }

        /// <summary>
        /// Null stays null, so a null from Action passes straight through. The token is written
        /// first, then eventNameIframe, each only when present. For example, "/w/list" with token
        /// "t" and no event name becomes "/w/list?userToken=t". With updateIfExists false, a value
        /// already in the URL is kept.
        /// </summary>
        public static string TryAddExtraData(this string uriString, bool updateIfExists = true)
        {
            if (uriString == null)
            {
                return null;
            }

            var token = FuncGetUserToken?.Invoke();
            if (token != null)
            {
                uriString = uriString.SetQueryParam("userToken", token, updateIfExists);
            }

            // The event name always comes from the request reached through
            // HttpContextCore.Current, not from uriString.
            var eventName = HttpContextCore.Current.Request.TryGetEventNameIFrame();
            if (eventName != null)
            {
                uriString = uriString.SetQueryParam("eventNameIframe", eventName, updateIfExists);
            }

            return uriString;
        }

        /// <summary>
        /// Splits at '?', parses the query with HttpUtility.ParseQueryString, sets or keeps the
        /// parameter, and rebuilds the URL; the collection's ToString URL-encodes the rebuilt
        /// query. For example, "/w/list?x=1&amp;userToken=old" with userToken "t" and
        /// updateIfExists true gives "/w/list?x=1&amp;userToken=t". With false, it stays
        /// "/w/list?x=1&amp;userToken=old". A fragment is set aside first and kept at the end.
        /// </summary>
        public static string SetQueryParam(this string url, string paramName, string paramValue, bool updateIfExists)
        {
            int fragmentStart = url.IndexOf('#');
            string fragment = fragmentStart < 0 ? "" : url.Substring(fragmentStart);
            string[] splittedUrl = url.Substring(0, url.Length - fragment.Length).Split('?');
            string baseUrl = splittedUrl[0];
            // A URL without '?' yields an empty query, which parses to an empty collection.
            string query = splittedUrl.Length > 1 ? splittedUrl[1] : "";

            NameValueCollection queryParameters = HttpUtility.ParseQueryString(query);
            // A parameter that is already present, even with an empty value such as "x=", is left
            // alone unless updateIfExists is true.
            if ((queryParameters[paramName] == null) || updateIfExists)
            {
                queryParameters[paramName] = paramValue;
            }

            // часто в запрос добавляется нулевой параметр. чтобы не получался пустой знак вопроса - надо проверять
            string queryResult = queryParameters.ToString();
            return baseUrl + (string.IsNullOrEmpty(queryResult) ? "" : ("?" + queryResult)) + fragment;
        }

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// </summary>
        /// <param name="urlHelper"></param>
        /// <param name="actionContext"></param>
        /// <returns></returns>
        public static string ActionWithExtraData(this IUrlHelper urlHelper, UrlActionContext actionContext) =>
            urlHelper.Action(actionContext).TryAddExtraData();

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// </summary>
        /// <param name="urlHelper"></param>
        /// <param name="action"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string ActionWithExtraData(this IUrlHelper urlHelper, string action, object values) =>
            urlHelper.Action(action, values).TryAddExtraData();

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// </summary>
        /// <param name="urlHelper"></param>
        /// <param name="action"></param>
        /// <param name="controller"></param>
        /// <returns></returns>
        public static string ActionWithExtraData(this IUrlHelper urlHelper, string action, string controller) =>
            urlHelper.Action(action, controller).TryAddExtraData();

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// </summary>
        /// <param name="urlHelper"></param>
        /// <param name="action"></param>
        /// <param name="controller"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string ActionWithExtraData(this IUrlHelper urlHelper, string action, string controller, object values) =>
            urlHelper.Action(action, controller, values).TryAddExtraData();

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// </summary>
        /// <param name="urlHelper"></param>
        /// <param name="action"></param>
        /// <param name="controller"></param>
        /// <param name="values"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static string ActionWithExtraData(this IUrlHelper urlHelper, string action, string controller, object values, string protocol) =>
            urlHelper.Action(action, controller, values, protocol).TryAddExtraData();

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// </summary>
        /// <param name="urlHelper"></param>
        /// <param name="action"></param>
        /// <param name="controller"></param>
        /// <param name="values"></param>
        /// <param name="protocol"></param>
        /// <param name="host"></param>
        /// <returns></returns>
        public static string ActionWithExtraData(this IUrlHelper urlHelper, string action, string controller, object values, string protocol, string host) =>
            urlHelper.Action(action, controller, values, protocol, host).TryAddExtraData();

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// </summary>
        /// <param name="urlHelper"></param>
        /// <param name="action"></param>
        /// <param name="controller"></param>
        /// <param name="values"></param>
        /// <param name="protocol"></param>
        /// <param name="host"></param>
        /// <param name="fragment"></param>
        /// <returns></returns>
        public static string ActionWithExtraData(this IUrlHelper urlHelper, string action, string controller, object values, string protocol, string host, string fragment) =>
            urlHelper.Action(action, controller, values, protocol, host, fragment).TryAddExtraData();

        /// <summary>
        /// Замена метода Action из ASP.NET Core и System.Web.Mvc с добавлением проверки данных для перехода на другую страницу
        /// [{{ action := urlhelper.ActionWithExtraData<WorkerController>(a => a.Index()) }}](Action link)
        /// </summary>
        /// <typeparam name="TController"></typeparam>
        /// <param name="urlHelper"></param>
        /// <param name="actionSelector"></param>
        /// <param name="values"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static string ActionWithExtraData<TController>(this IUrlHelper urlHelper, Expression<Func<TController, Delegate>> actionSelector, object values = null, string protocol = null)
            where TController : Controller =>
            SystemWebMvcExtensions.Action(urlHelper, actionSelector, values, protocol).TryAddExtraData();
    }
}
