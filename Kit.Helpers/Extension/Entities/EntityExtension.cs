/*
 * Builds a hierarchy path and a depth for parent-linked entities by recursing up Parent until it
 * reaches null; IdParent caches both values the first time they are read.
 */
using System.Collections.Generic;

namespace Kit.Helpers.Extension.Entities
{
    /// <summary>
    /// Вспомогательные методы для <see cref="IIdParent{TEntity}"/>
    /// </summary>
    public static class IdParentExtension
    {
        /// <summary>
        /// The parent's path, passed through AddSufixIsNotEmpty with ".", goes in front of this
        /// item's Id in lowercase hex padded to nine digits. A root with Id 26 gives "00000001a",
        /// and a null item gives an empty string.
        /// </summary>
        public static string BuildPath<TEntity>(this IIdParent<TEntity> item)
        {
            if (item != null)
            {
                var parentPath = item.Parent.BuildPath().AddSufixIsNotEmpty(".");
                return parentPath + item.Id.ToString("x9");
            }
            else return string.Empty;
        }

        /// <summary>
        /// A null item counts as 0, so a root has level 1 and its child has level 2.
        /// </summary>
        public static int BuildLevel<TEntity>(this IIdParent<TEntity> item)
        {
            if (item != null)
            {
                return item.Parent.BuildLevel() + 1;
            }
            else return 0; // начинаем с нуля               
        }
    }

    public class IdParent<TEntity> : IIdParent<TEntity>
    {

        #region Properties

        public int Id { get; set; }

        public IIdParent<TEntity> Parent { get; set; }

        public int? ParentId { get; set; }

        private string _path;

        /// <summary>
        /// Полный путь по иерархии, ветка. 
        /// </summary>
        public string Path
        {
            get
            {
                // Computed once; changing Parent afterwards does not update a path that has
                // already been cached.
                if (_path.IsNullOrEmpty())
                {
                    _path = IdParentExtension.BuildPath(this);
                }
                return _path;
            }
        }

        private int _level;

        /// <summary>
        /// Уровень. 
        /// </summary>
        public int Level
        {
            get
            {
                // Zero means "not computed yet", which works because a non-null item always has a
                // level of at least 1.
                if (_level == 0)
                {
                    _level = IdParentExtension.BuildLevel(this);
                }
                return _level;
            }
        }

        /// <summary>
        /// Потомки.
        /// </summary>
        public IEnumerable<TEntity> Childs { get; set; }

        #endregion
    }
}
