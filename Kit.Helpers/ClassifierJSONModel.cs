namespace Kit.Helpers
{
    /// <summary>
    /// Описание модели для JsTree 
    /// </summary>
    public class ClassifierJSONModel : JsTreeNodeModel<DataClassifier>
    {

    }
}
