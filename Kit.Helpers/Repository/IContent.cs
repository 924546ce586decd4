/*
 * Storage contract for file content addressed by TContentKey, covering a default, read, create
 * with optional skip, update and row version lookup.
 */
namespace Kit.Helpers.Repository;

public interface IContent<TContentKey>
{
    ContentTypes Type { get; }
    IFileContent GetContentDataDefault();
    IFileContent GetContentData(TContentKey key);
    bool CreateContentData(TContentKey key, IFileContent content, bool skipIfExists = true);
    void UpdateContentData(TContentKey key, IFileContent content);
    int GetRowVersion(IFileContent document);
}
