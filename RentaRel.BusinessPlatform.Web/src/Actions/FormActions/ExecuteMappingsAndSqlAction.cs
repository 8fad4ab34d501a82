/*
 * Declares a form action type that adds no behaviour to its base.
 */
using RentaRel.BusinessPlatform.Forms.ActionData;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class ExecuteMappingsAndSqlAction : FormAction<ExecuteMappingsAndSqlActionData>
    {
        
    }
}
