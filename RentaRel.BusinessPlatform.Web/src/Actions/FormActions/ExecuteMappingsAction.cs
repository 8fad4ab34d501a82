/*
 * Runs the configured mappings when executed, but only on forms using the older data structures;
 * otherwise it does nothing.
 */
using RentaRel.BusinessPlatform.Forms.ActionData;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class ExecuteMappingsAction : FormAction<ExecuteMappingsActionData>
    {
        protected override void ExecuteAction()
        {
            if (Context.Form.UseNewDataStructures==false)
            {
                DoMappings(Data.MappingsToExecute);
            }            
        }
    }
}
