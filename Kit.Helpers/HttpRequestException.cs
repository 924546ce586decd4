/*
 * Exception that carries a failed HTTP response and its body text, with the response's reason
 * phrase as its message.
 */
using System;
using System.Net.Http;

namespace Kit.Helpers
{
    public class HttpRequestException : Exception
    {
        public HttpRequestException(HttpResponseMessage response, string responseBody)
            : base(response.ReasonPhrase)
        {
            Response = response;
            ResponseBody = responseBody;
        }

        /// <summary>
        /// Only derived exception types can replace the stored response or body.
        /// </summary>
        public HttpResponseMessage Response { get; protected set; }

        public string ResponseBody { get; protected set; }
    }
}
