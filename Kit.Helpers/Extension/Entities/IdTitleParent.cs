/*
 * A tree node that adds to the integer id-and-title record a parent link, a depth, flags for first
 * and last among siblings, and its children.
 */
using System.Collections.Generic;

namespace Kit.Helpers.Extension.Entities
{
    public class IdTitleParent<TEntity> : IdTitle, IIdTitleParent<TEntity>
    {
        public int? ParentId { get; set; }
        public TEntity Parent { get; set; }

        public int Level { get; set; }
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
        public IEnumerable<TEntity> Childs { get; set; }
    }
}
