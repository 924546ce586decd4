/*
 * File content tagged with its kind, XML or SQLite, and held as an untyped object.
 */
namespace Kit.Helpers.Repository;

public interface IFileContent
{
    ContentTypes Type { get; }
    object Content { get; }
}
