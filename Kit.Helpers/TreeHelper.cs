/*
 * Builds parent–child trees from flat records matched by id and parent id, and walks them.
 * ConvertToTreeNodes wraps each record in a node, links every node to its children and returns the
 * roots. FlattenTree then walks those roots depth-first, orders siblings by a key and stores each
 * node's depth in Layer. SelectSubtreeById works on the raw records and appends one record with
 * all its descendants to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kit.Helpers
{
    /// <summary>
    /// Хелпер для работы с деревом
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// Преобразовать список сущностей в иерархию уузлов
        /// </summary>
        /// <typeparam name="TEntity">Сущность</typeparam>
        /// <typeparam name="TKey">Тип ключа сущности</typeparam>
        /// <param name="entities">Список сущностей</param>
        /// <param name="getId">Метод получения идентификатора</param>
        /// <param name="getParentId">Метод получения идентификатора родительского элемента</param>
        /// <param name="idEquals">Сравнивает 2 идентификатора. В качестве параметров метод принимает 2 значения ключа сущности (currentValue, parentValue)</param>
        /// <param name="parentIdEmpty">Значение ключа, которое обозначает, что родительских элементов нет (корневой элемент иерархии)</param>
        /// <returns>Список корневых узлов иерархии дерева. Дочерние узлы каждого узла доступны через ChildNodes</returns>
        public static IEnumerable<TreeNode<TEntity, TKey>> ConvertToTreeNodes<TEntity, TKey>(this IEnumerable<TEntity> entities, Func<TEntity, TKey> getId, Func<TEntity, TKey> getParentId, Func<TKey, TKey, bool> idEquals, TKey parentIdEmpty)
        {
            // ToList creates every node once, so the child lists built below hold the same node
            // objects as this list.
            var treeNodes = entities.Select(x => new TreeNode<TEntity, TKey> { Id = getId(x), ParentId = getParentId(x), Item = x }).ToList();
            treeNodes.ForEach(treeNode => 
                {
                    // Each node scans the whole list, so n records cost n×n idEquals calls.
                    treeNode.ChildNodes = treeNodes.Where(x => idEquals(treeNode.Id, x.ParentId)).ToList();
                });
            // Only nodes whose ParentId equals parentIdEmpty are returned; a record whose parent
            // is not in the input and whose ParentId differs is reachable from no root.
            return treeNodes.Where(x => Equals(x.ParentId, parentIdEmpty)).ToList();
        }
        
        /// <summary>
        /// Преобразовать все дерево в плоский список узлов.
        /// </summary>
        public static List<TreeNode<TEntity, TKey>> FlattenTree<TEntity, TKey, TOrderKey>(this IEnumerable<TreeNode<TEntity, TKey>> nodes, Func<TreeNode<TEntity, TKey>, TOrderKey> getSortKey, int layer = 0)
        {
            var list = new List<TreeNode<TEntity, TKey>>();
            // Stops the recursion at leaves, whose child lists are empty.
            if (nodes.IsNullOrEmpty()) return list;
            foreach (var node in nodes.OrderBy(getSortKey))
            {
                // Example: a root with children B and A, sorted by name, yields the root at layer
                // 0, then A at layer 1 followed by its own subtree at layer 2, then B at layer 1.
                node.Layer = layer;
                
                list.Add(node);
                list.AddRange(FlattenTree(node.ChildNodes, getSortKey, layer + 1));
            }
            return list;
        }

        /// <summary>
        /// Выбрать последовательность элементов дерева по какому-то значению
        /// </summary>
        /// <param name="nodes">Список элементов для иерархии</param>
        /// <param name="subtree">Выбранная последовательность элементов</param>
        /// <param name="rootId">Id искомого элемента (по сути, корневого узла выбранного дерева)</param>
        /// <param name="getId">Метод получения идентификатора у объекта</param>
        /// <param name="getParentId">Метод получения Id родителя</param>
        public static void SelectSubtreeById<TEntity, TEntityId>(this List<TEntity> nodes, List<TEntity> subtree, TEntityId rootId, Func<TEntity, TEntityId> getId,
            Func<TEntity, TEntityId> getParentId)
            where TEntity : class
            where TEntityId : struct
        {
            // Only the first record with rootId counts; if there is none, nothing is added, not
            // even records that name rootId as their parent.
            var node = nodes.FirstOrDefault(n => getId(n).Equals(rootId));
            if (node != null)
            {
                // Results are appended to the caller's list, which is not cleared first.
                subtree.Add(node);
                var childs = nodes.Where(n => getParentId(n).Equals(rootId)).ToList();
                foreach (var child in childs)
                {
                    SelectSubtreeById(nodes, subtree, getId(child), getId, getParentId);
                }
            }
        }
    }
}
