/*
 * Titled tree node; unlike IIdParent, its level is settable and it carries IsFirst and IsLast
 * flags.
 */
namespace Kit.Helpers.Extension.Entities;

public interface IIdTitleParent<TEntity>
{
    string Title { get; set; }
    TEntity Parent { get; set; }
    Nullable<int> ParentId { get; set; }
    int Level { get; set; }
    bool IsFirst { get; set; }
    bool IsLast { get; set; }
    IEnumerable<TEntity> Childs { get; set; }
}
