/*
 * Contracts for the current user's token and for registering, checking and fetching named security
 * keys; RegisterKey returns the service, so registrations chain.
 */
namespace Kit.Helpers.Auth;

public interface ICurrentUser
{
    string GetUserToken();
}

public interface ISecurityKeyRegisterService
{
    ISecurityKeyRegisterService RegisterKey(string name, string value);
}

public interface ISecurityKeyService
{
    bool CheckKey(string name, string value);
    string GetKey(string name);
}
