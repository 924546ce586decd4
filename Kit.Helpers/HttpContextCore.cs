/*
 * Lets static code reach the current HttpContext through a service provider stored once at
 * startup, and builds the request's host and root addresses. In a web app, Configure must run
 * first, or Current dereferences a null provider; after ConfigureNotWebApp, Current returns null
 * instead. GetHostUrl caches its result in HttpContext.Items, and GetRootUrl appends PathBase to
 * that cached value.
 */
namespace Kit.Helpers
{
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Primitives;
    using System;
    using System.Linq;

    public static class HttpContextCore
    {
        private static readonly string _contextHostUrl = "HostUrl";

        private static IServiceProvider _serviceProvider;
        /// <summary>
        /// When true, Current returns null without touching the provider.
        /// </summary>
        private static bool _notWebApp;

        /// <summary>
        /// Конфигурация для работы со статическим классом.
        /// Необходимо один раз сконфигурировать в момент старта приложения.
        /// В сервис провайдере должен быть зарегистрирован сервис для получения HttpContex (IHttpContextAccessor)
        /// </summary>
        /// <param name="serviceProvider"></param>
        public static void Configure(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _notWebApp = false;
        }

        public static void ConfigureNotWebApp()
        {
            _notWebApp = true;
        }

        public static HttpContext Current
        {
            get
            {
                if (_notWebApp)
                    return null;
                var accessor = _serviceProvider.GetService(typeof(IHttpContextAccessor));
                return ((HttpContextAccessor)accessor).HttpContext;
            }
        }

        /// <summary>
        /// Получить URL-адрес хоста
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static string GetHostUrl(this HttpContext context)
        {
            // The first call in a request stores the generated address, and later calls in the
            // same request reuse the cached string.
            context.Items[_contextHostUrl] = context.Items[_contextHostUrl] as string ?? GenerateHostUrl(context);
            return context.Items[_contextHostUrl].ToString();
        }

        /// <summary>
        /// Получить URL-адрес корня приложения
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static string GetRootUrl(this HttpContext context)
        {
            return $"{GetHostUrl(context)}{context.Request.PathBase}";
        }

        private static string GenerateHostUrl(this HttpContext context, bool checkForwardedProto = true)
        {
            var request = context.Request;

            var scheme = request.Scheme;
            // Behind a proxy that ends TLS, the request scheme is http, so the first
            // X-Forwarded-Proto value, such as https, replaces it.
            if (checkForwardedProto && request.Headers.TryGetValue("X-Forwarded-Proto", out StringValues values) && values.Count > 0)
            {
                scheme = values.First();
            }

            return $"{scheme}://{request.Host}";
        }
    }
}
