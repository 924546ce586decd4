/*
 * Adds nothing to JsTreeNodeStateModel and inherits its opened, disabled and selected flags.
 */
using Kit.Helpers.Web.Models;

namespace Kit.Helpers
{
    public class StateClassifier : JsTreeNodeStateModel
    {

    }
}
