/*
 * Execution context for an action started from a button, which describes where the action ran by
 * walking up the control tree.
 */
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;

namespace RentaRel.BusinessPlatform.Common.Web.ExecutionContext
{
    public class ButtonExecutionContext : WebExecutionContext
    {
        public ActionDataButton Button { get; set; }

        public override string GetContextDescription()
        {
            var parentList = new System.Collections.Generic.List<string>();

            // Collects Identifier from the button and from each ancestor that implements
            // IDynamicContextId, innermost first. For example, identifiers Save and Form give Save
            // -> Form, and a null Button yields an empty string.
            for (var control = Button as System.Web.UI.Control; control != null; control = control.Parent)
            {
                var x = control as DynamicValues.IDynamicContextId;
                if (x != null)
                {
                    parentList.Add(x.Identifier);
                }
            }

            return string.Join(" -> ", parentList);
        }
    }
}
