/*
 * Reads, writes and removes cookies. Each operation has an overload taking an explicit HttpContext
 * and one that resolves it from HttpContextCore.Current. A null context makes reads return the
 * empty string and makes writes and removals do nothing.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace Kit.Helpers
{
    public class CookieHelper
    {
        public static string GetValue(string key)
        {
            var context = HttpContextCore.Current;

            return GetValue(context, key);
        }

        public static string GetValue(HttpContext? context, string key)
        {
            // Checks ContainsKey first, so a missing cookie gives the empty string instead of
            // null.
            if (context is not null && context.Request is not null
                && context.Request.Cookies.ContainsKey(key))
            {
                return context.Request.Cookies[key];
            }
            return string.Empty;
        }

        public static void SetValue(string key, string value, DateTime expires)
        {
            var context = HttpContextCore.Current;

            SetValue(context, key, value, expires);
        }

        public static void SetValue(HttpContext? context, string key, string value, DateTime expires)
        {
            if (context is null)
                return;

            // A cookie of the same key already sent with the request is deleted before the new
            // value is appended with its expiry.
            if (context.Request.Cookies.ContainsKey(key))
            {
                context.Response.Cookies.Delete(key);
            }

            // DateTime.MaxValue becomes DateTimeOffset.MaxValue, since read as local time west of
            // UTC it lies past the last offset date.
            var cookieOptions = new CookieOptions { Expires = expires == DateTime.MaxValue ? DateTimeOffset.MaxValue : expires };

            context.Response.Cookies.Append(key, value, cookieOptions);
        }

        /// <summary>
        /// With no expiry given, DateTime.MaxValue is used, which makes a long-lived cookie.
        /// </summary>
        public static void SetValue(string key, string value)
        {
            SetValue(key, value, DateTime.MaxValue);
        }

        public static void SetValue(HttpContext? context, string key, string value)
        {
            SetValue(context, key, value, DateTime.MaxValue);
        }

        public static void RemoveCookie(string key)
        {
            var context = HttpContextCore.Current;

            RemoveCookie(context, key);
        }

        public static void RemoveCookie(HttpContext? context, string key)
        {
            if (context is null)
                return;

            var cookieOptions = new CookieOptions();
            // Deletion sends the cookie with an expiry 30 days in the past, so the browser drops
            // it.
            cookieOptions.Expires = DateTime.Now.AddDays(-30);
            context.Response.Cookies.Delete(key, cookieOptions);
        }
    }
}
