/*
 * Authorization filter for routes that carry an APP_SecurityKeyName data token. It reads the key
 * from the request's auth header and asks the key service to check it under that name, and routes
 * without the token pass untouched. When the check fails, a GET is redirected to the auth
 * service's noaccess URL for the method, with the original query string. A POST instead gets a
 * JSON body holding status 307 and that URL.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;

namespace Kit.Helpers.Auth;

public class SecurityKeyFilter : IAuthorizationFilter
{
    private string _authServiceUrl;
    private ISecurityKeyService _securityKeyService;

    public SecurityKeyFilter(IConfiguration configuration, ISecurityKeyService securityKeyService)
    {
        _authServiceUrl = configuration["Auth:ServiceUrl"];
        _securityKeyService = securityKeyService;
    }

    public bool AllowMultiple { get { return false; } }

    public void OnAuthorization(AuthorizationFilterContext context)
    {
        RouteData routeData = context.HttpContext.GetRouteData();
        var securityKeyName = routeData.DataTokens["APP_SecurityKeyName"] as string;

        if (string.IsNullOrWhiteSpace(securityKeyName)) return;

        var authKey = context.HttpContext.Request.Headers.ReadAuthHeader();

        if (!_securityKeyService.CheckKey(securityKeyName, authKey))
        {
            var method = context.HttpContext.Request.Method.ToLower();
            // Example: a POST with query ?a=1 gives the configured service URL followed by
            // /noaccess/post?a=1.
            var bareUrl = _authServiceUrl + "/noaccess/" + method;
            var resultUrl = bareUrl + context.HttpContext.Request.QueryString.ToString();
            context.Result = new RedirectResult(resultUrl);

            if (method.Equals("get"))
            {
                context.Result = new RedirectResult(resultUrl);
            }

            if (method.Equals("post"))
            {
                context.Result = new JsonResult(new { State = StatusCodes.Status307TemporaryRedirect, Url = resultUrl });
            }
        }
    }
}
