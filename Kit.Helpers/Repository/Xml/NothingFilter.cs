/*
 * Declares an empty class with no members, usable as a filter type argument.
 */
namespace Kit.Helpers.Repository.Xml;

public class NothingFilter
{ }
