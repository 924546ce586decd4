/*
 * Error reply body that the JsonError extensions fill and serialize as JSON.
 */
namespace Kit.Helpers
{
    public class JsonResultError
    {
        public string ErrorMessage { get; set; }

        public string ErrorStackTrace { get; set; }

        public string RedirectUrl { get; set; }
    }
}
