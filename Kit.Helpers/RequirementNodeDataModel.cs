/*
 * Data attached to RequirementTreeNodeModel nodes: the requirement id, the requirement code and
 * the source type, all held as strings.
 */
namespace Kit.Helpers
{
    /// <summary>
    /// Дополнительные данные для модели NodeModel
    /// </summary>
    public class RequirementNodeDataModel
    {
        public string requirementId { get; set; }
        public string requirementCode { get; set; }
        public string sourceType { get; set; }
    }
}
