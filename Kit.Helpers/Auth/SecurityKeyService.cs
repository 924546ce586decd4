/*
 * Keeps named security keys in memory and checks presented values against them.
 */
namespace Kit.Helpers.Auth;

public class SecurityKeyService : ISecurityKeyService, ISecurityKeyRegisterService
{
    private readonly IDictionary<string, string> _securityKeys;

    public SecurityKeyService()
    {
        _securityKeys = new Dictionary<string, string>();
    }

    /// <summary>
    /// Unknown names fail. A registered blank key accepts any value, including null, and otherwise
    /// an exact, case-sensitive match is required.
    /// </summary>
    public bool CheckKey(string name, string value)
    {
        if (_securityKeys.TryGetValue(name, out string key))
        {
            if (string.IsNullOrWhiteSpace(key)) return true;
            else return key == value;
        }
        else
            return false;
    }

    public string GetKey(string name)
    {
        return _securityKeys.TryGetValue(name, out string key) ? (key) : (string.Empty);
    }

    public ISecurityKeyRegisterService RegisterKey(string name, string value)
    {
        // Registering a name again replaces its key.
        _securityKeys[name] = value;
        return this;
    }
}
