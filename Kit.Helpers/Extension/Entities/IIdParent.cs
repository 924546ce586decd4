/*
 * Tree node contract with an ID, a parent link, a read-only depth and path, and child items.
 */
namespace Kit.Helpers.Extension.Entities;

public interface IIdParent<TEntity>
{
    int Id { get; set; }
    IIdParent<TEntity> Parent{ get; set; }
    Nullable<int> ParentId { get; set; }
    int Level { get; }
    string Path { get; }
    IEnumerable<TEntity> Childs { get; set; }
}
