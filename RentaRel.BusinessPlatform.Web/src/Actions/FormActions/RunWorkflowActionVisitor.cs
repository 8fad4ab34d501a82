/*
 * Visitor that marks an action button by setting its wp attribute to 1.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    using Common.Web.ActionFramework;

    public class RunWorkflowActionVisitor : IVisitor
    {
        public void Visit(ActionDataButton button)
        {
            button.Attributes["wp"] = "1";
        }
    }

}
