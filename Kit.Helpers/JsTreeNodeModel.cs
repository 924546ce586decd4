/*
 * Adds a description text and a numeric category id to the fields of the generic tree-node model.
 */
namespace Kit.Helpers
{
    /// <summary>
    /// Для использования в архитектуре.
    /// Описание модели для JsTree.
    /// </summary>
    public class JsTreeNodeModel<TData> : Kit.Helpers.Web.Models.JsTreeNodeModelBase<TData>
    {
        public string description { get; set; }

        public int categoryId { get; set; }
    }
}
