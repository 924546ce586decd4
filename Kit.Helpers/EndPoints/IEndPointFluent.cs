/*
 * Endpoint rule builder covering required HTTP verbs, a named security key, defaults, constraints,
 * namespaces and data tokens. Each call returns the covariant type parameter, so chains keep the
 * concrete builder type.
 */

namespace Kit.Helpers.EndPoints;

public interface IEndPointFluent<out TEndPointFluent>
{
    TEndPointFluent NeedHttpGet(bool required = true);
    TEndPointFluent NeedHttpPost(bool required = true);
    TEndPointFluent NeedSecurityKey(string securityKeyName);
    TEndPointFluent WithDefaults(object defaults);
    TEndPointFluent WithConstraints(object constraints);
    TEndPointFluent WithNamespaces(string[] namespaces);
    TEndPointFluent WithDataTokens(object dataTokens);
}
