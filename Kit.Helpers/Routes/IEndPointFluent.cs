/*
 * Route rule builder covering required HTTP verbs, a named security key, defaults, constraints,
 * namespaces and data tokens. Each call returns the covariant TRouteFluent, so chains keep the
 * concrete builder type.
 */
namespace Kit.Helpers.Routes;
/// <summary>
/// Правила для Маршрутов.
/// </summary>
public interface IEndPointFluent<out TRouteFluent>
{
    TRouteFluent NeedHttpGet(bool required = true);
    TRouteFluent NeedHttpPost(bool required = true);
    TRouteFluent NeedSecurityKey(string securityKeyName);
    TRouteFluent WithDefaults(object defaults);
    TRouteFluent WithConstraints(object constraints);
    TRouteFluent WithNamespaces(string[] namespaces);
    TRouteFluent WithDataTokens(object dataTokens);
}
