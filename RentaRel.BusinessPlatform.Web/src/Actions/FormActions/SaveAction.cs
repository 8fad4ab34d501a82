/*
 * Save action that adds no behaviour beyond FormAction for SaveActionData.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    using Forms.ActionData;

    public class SaveAction : FormAction<SaveActionData>
    {

    }
}
