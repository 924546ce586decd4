/*
 * Extension helpers that join path segments while keeping the query, merge query values, and
 * rebuild the full request address. They read the user token, workspace id and named values from
 * query, header, form or cookie in a fixed order. They also deserialize a JSON body, send a file
 * or a status, and set or read the X-Requested-Token header passed between services. Each lookup
 * takes the first non-blank source.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Primitives;
using System.Web;

namespace Kit.Helpers
{
    public static class HttpHelper_Extensions
    {
        public static Uri ToUri(this string url)
        {
            return new Uri(url);
        }

        public static string Append(this string url, params string[] paths)
        {
            // A null url is treated as empty, so the result then starts with "/" followed by the
            // first segment.
            if (url == null) url = string.Empty;
            var urlPath = url.Split('?');
            // Slashes are trimmed at each join so exactly one separates the parts:
            // "a/?x=1".Append("/b", "c") splits off "x=1", builds "a/b" then "a/b/c", and returns
            // "a/b/c?x=1".
            url = paths.Aggregate(urlPath[0], (current, path) => string.Format("{0}/{1}", current.TrimEnd('/'), path.TrimStart('/')));
            return urlPath.Length > 1 ? url + "?" + urlPath[1] : url;
        }

        public static Uri Append(this Uri uri, params string[] paths)
        {
            // Works on AbsoluteUri, so the joined text must still be an absolute address or the
            // Uri constructor throws.
            return new Uri(Append(uri.AbsoluteUri, paths));
        }

        public static Uri SetQueryParameters(this Uri uri, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var builder = new UriBuilder(uri);
            var nvc = HttpUtility.ParseQueryString(builder.Query); // object is not String Dictionary

            // Assigning by key replaces an existing value instead of adding a second one, so for
            // duplicate keys in parameters the last one wins.
            parameters.ToList().ForEach(x => { nvc[x.Key] = x.Value; });
            builder.Query = nvc.ToString();
            return builder.Uri;
        }

        /// <summary>
        /// The forwarded scheme is ignored unless asked for, unlike GetHostUrl, which always
        /// applies it.
        /// </summary>
        public static string AbsoluteUrl(this HttpRequest request, bool checkForwardedProto = false)
        {
            var scheme = request.Scheme;
            var host = request.Host.ToUriComponent();
            var pathBase = request.PathBase.ToUriComponent();
            var path = request.Path.ToUriComponent();
            var queryString = request.QueryString.ToUriComponent();

            if (checkForwardedProto && request.Headers.TryGetValue("X-Forwarded-Proto", out StringValues values) && values.Count > 0)
            {
                scheme = values.First();
            }

            return scheme + "://" +
                   host +
                   pathBase +
                   path +
                   queryString;
        }

        public static string GetUserToken(this HttpRequest request)
        {
            const string tokenKey = "userToken";
            const string cookieTokenKey = "RiskProf_UserToken";

            // Lookup order is the query userToken, then a header named like the cookie, then the
            // form field, then the cookie; the cookie is read first but used only when the other
            // three are blank.
            var cookie = request.Cookies[cookieTokenKey];

            var userToken = (string)request.Query[tokenKey];
            if (string.IsNullOrWhiteSpace(userToken))
            {
                userToken = (string)request.Headers[cookieTokenKey];
            }
            if (string.IsNullOrWhiteSpace(userToken) && request.HasFormContentType)
            {
                userToken = (string)request.Form[tokenKey];
            }

            if (!string.IsNullOrWhiteSpace(userToken))
            {
                return userToken;
            }

            return cookie;
        }

        public static int? GetCabinetId(this HttpRequest request)
        {
            const string tokenKey = "cabinetId";
            const string cookieTokenKey = "RiskProf_CabinetId";

            var cookie = request.Cookies[cookieTokenKey];

            // Same order as GetUserToken with the cabinetId keys; the first non-blank text ends
            // the lookup, and the result is whatever TryParseToInt32 yields for that text.
            var cabinetId = (string)request.Query[tokenKey];
            if (string.IsNullOrWhiteSpace(cabinetId))
            {
                cabinetId = (string)request.Headers[cookieTokenKey];
            }
            if (string.IsNullOrWhiteSpace(cabinetId) && request.HasFormContentType)
            {
                cabinetId = (string)request.Form[tokenKey];
            }

            if (!string.IsNullOrWhiteSpace(cabinetId))
            {
                return cabinetId.TryParseToInt32();
            }

            return cookie.TryParseToInt32();
        }

        public static string PathAndQuery(this HttpRequest request)
        {
            return request.PathBase.ToUriComponent() + request.Path.ToUriComponent() + request.QueryString.ToUriComponent();
        }

        public static StringValues GetValue(this HttpRequest request, string name)
        {
            StringValues value = StringValues.Empty;
            // Form is read only for form content types, because reading Form otherwise throws.
            if (request.HasFormContentType)
            {
                value = request.Form[name];
            }
            // A missing form field yields StringValues.Empty, so the query is consulted; a present
            // form value wins over the query.
            if (value == StringValues.Empty)
            {
                value = request.Query[name];
            }
            return value;
        }

        public static StringValues GetValueWithoutCheck(this HttpRequest request, string name)
        {
            // Reads Form unconditionally, so callers must be sure the request has a form content
            // type.
            StringValues value = request.Form[name];
            if (value == StringValues.Empty)
            {
                value = request.Query[name];
            }
            return value;
        }

        public static T TryReadJsonModel<T>(this HttpRequest request)
        {
            try
            {
                // Disposing the reader also disposes the request body stream.
                using (var reader = new StreamReader(request.Body))
                {
                    // Waits synchronously for the whole body before deserializing.
                    var json = reader.ReadToEndAsync().Result;
                    return JsonHelper.JsonDeserialize<T>(json);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or deserializing is rethrown here, with the original
                // kept as the inner exception.
                throw new InvalidOperationException("Не удалось прочитать json модель из запроса", ex);
            }
        }

        public static void WriteStream(this HttpResponse response, Stream stream, string fileName, string contentType = null)
        {
            // Sent as the file-path overload below sends a file, and copied to the end before
            // returning.
            response.PrepareAttachment(fileName, contentType);
            stream.CopyToAsync(response.Body).GetAwaiter().GetResult();
        }
        public static void WriteStream(this HttpResponse response, string filePath, string fileName, string contentType = null)
        {
            response.PrepareAttachment(fileName, contentType);
            response.SendFileAsync(filePath).GetAwaiter().GetResult();
        }

        private static void PrepareAttachment(this HttpResponse response, string fileName, string contentType)
        {
            // https://stackoverflow.com/questions/40496070/example-for-httpresponse-setting-the-filename-for-a-download-in-net-core-1-0

            response.Clear(); // нужно вызывать до использования response.Headers
            // Without a content type, the file is sent as a generic binary stream.
            response.ContentType = string.IsNullOrWhiteSpace(contentType) ? "application/octet-stream" : contentType;
            // The attachment disposition makes browsers download the file under fileName instead
            // of displaying it; the header carries both the plain and the encoded file name.
            var disposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            disposition.SetHttpFileName(fileName);
            response.Headers.Add("Content-Disposition", disposition.ToString());
        }

        public static string ReadAuthHeader(this IHeaderDictionary headers)
        {
            // A missing header yields an empty string, not null.
            return headers["X-Requested-Token"].FirstOrDefault() ?? string.Empty;
        }

        public static void WriteStatus(this HttpResponse response, HttpStatusCode statusCode, string message = null, string responseBody = null)
        {
            if (response == null) return;

            // ASCII encoding turns characters outside that range into '?'.
            byte[] bytes = Encoding.ASCII.GetBytes(message ?? string.Empty);

            // The status is set before any body bytes are written, because writing the body starts
            // the response.
            response.StatusCode = (int)statusCode;
            response.Body.WriteAsync(bytes, 0, bytes.Length).GetAwaiter().GetResult();
        }

        public static void WriteError(this HttpResponse response, string message)
        {
            response.WriteStatus(HttpStatusCode.InternalServerError, message);
        }

        public static void WriteException(this HttpResponse response, Exception ex)
        {
            // A null exception writes nothing and leaves the status unchanged.
            if (ex == null) return;

            response.WriteStatus(HttpStatusCode.InternalServerError, ex.Message, ex.GetInfoAsPlainText());
        }

        public static void SetAuthHeader(this HttpClient client, string securityKey)
        {
            // Adds to the client's default headers, so every later request from this client
            // carries the key; calling it twice adds a second value.
            client.DefaultRequestHeaders.Add("X-Requested-Token", securityKey);
        }

        public static string ReadAuthHeader(this HttpRequestHeaders headers)
        {
            // GetValues throws InvalidOperationException when the header is missing, so callers
            // need the header to be present.
            return headers.GetValues("X-Requested-Token").FirstOrDefault() ?? string.Empty;
        }
    }
}
