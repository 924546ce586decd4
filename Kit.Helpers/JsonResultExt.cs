/*
 * Extensions that let any MVC Controller answer through Controller.Json with one of two body
 * shapes: a JsonResultSuccess around an optional payload, or a JsonResultError with a message, a
 * stack trace and a redirect URL.
 */
using Microsoft.AspNetCore.Mvc;

namespace Kit.Helpers
{
    public static class JsonResultExt
    {
        /// <summary>
        /// The payload type is fixed to string and left null.
        /// </summary>
        public static JsonResult JsonSuccess<TController>(this TController controller)
            where TController: Controller
        {
            return controller.Json(new JsonResultSuccess<string> { SuccessMessage = null });
        }

        /// <summary>
        /// TSuccessMessage cannot be inferred and must be given explicitly; the payload is its
        /// default value, for example 0 for int or null for a class.
        /// </summary>
        public static JsonResult JsonSuccess<TController, TSuccessMessage>(this TController controller)
            where TController : Controller
        {
            return controller.Json(new JsonResultSuccess<TSuccessMessage> { SuccessMessage = default(TSuccessMessage) });
        }

        public static JsonResult JsonSuccess<TController, TSuccessMessage>(this TController controller, TSuccessMessage successMessage)
            where TController : Controller
        {
            return controller.Json(new JsonResultSuccess<TSuccessMessage> { SuccessMessage = successMessage });
        }

        /// <summary>
        /// A null message becomes an empty string, so ErrorMessage is never null in this reply.
        /// </summary>
        public static JsonResult JsonError<TController>(this TController controller, string errorMessage)
            where TController : Controller
        {
            return controller.Json(new JsonResultError { ErrorMessage = errorMessage ?? string.Empty });
        }

        public static JsonResult JsonError<TController>(this TController controller, string errorMessage, string errorStackTrace)
            where TController : Controller
        {
            return controller.Json(new JsonResultError { ErrorMessage = errorMessage ?? string.Empty, ErrorStackTrace = errorStackTrace ?? string.Empty });
        }

        /// <summary>
        /// Both text fields are null-coalesced, but redirectUrl passes through unchanged and may be
        /// null.
        /// </summary>
        public static JsonResult JsonError<TController>(this TController controller, string errorMessage, string errorStackTrace, string redirectUrl)
            where TController : Controller
        {
            return controller.Json(new JsonResultError { ErrorMessage = errorMessage ?? string.Empty, ErrorStackTrace = errorStackTrace ?? string.Empty, RedirectUrl = redirectUrl });
        }
    }

}
