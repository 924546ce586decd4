namespace Kit.Helpers
{
    /// <summary>
    /// Описание модели для JsTree 
    /// </summary>
    [NeedToGenerateJsDoc]
    public class RequirementTreeNodeModel : JsTreeNodeModel<RequirementNodeDataModel>
    {

    }
}
