/*
 * A node of the tree that TreeHelper builds: the record with its id and parent id, its child nodes
 * and, after FlattenTree, its depth.
 */
namespace Kit.Helpers;

public class TreeNode<TEntity, TKey>
{
    public TKey Id { get; set; } = default!;
    public TKey ParentId { get; set; } = default!;
    public TEntity Item { get; set; } = default!;
    public List<TreeNode<TEntity, TKey>> ChildNodes { get; set; } = new List<TreeNode<TEntity, TKey>>();
    public int Layer { get; set; }
}
