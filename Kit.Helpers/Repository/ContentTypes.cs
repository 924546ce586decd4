/*
 * Storage kinds for file content; Xml is 0 and Sqlite is 1.
 */
namespace Kit.Helpers.Repository;

public enum ContentTypes
{
	Xml,
	Sqlite
}
