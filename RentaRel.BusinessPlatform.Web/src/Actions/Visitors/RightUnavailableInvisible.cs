/*
 * Hides a visible button when its action names a right and the rights client's check of that right
 * fails.
 */
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Utilities;
using RentaRel.VersionServer;
namespace RentaRel.BusinessPlatform.Web.Actions.Visitors
{
    internal class RightUnavailableInvisible : IVisitor
    {
        public void Visit(ActionDataButton a_button)
        {
            if (a_button.Visible)
            {
                // The right formula is evaluated against the button's FormulaValueContext, or the
                // button itself when that is null. Actions without rights configuration yield null
                // and leave the button as it is.
                VersionId versionId = (a_button.Action as IRightsConfigurable)?.Right.GetValueOrDefault(a_button.FormulaValueContext ?? a_button, null);
                if (!VersionId.IsNullOrEmpty(versionId))
                {
                    a_button.Visible = ObjectBuilder.GetInstance<IRightsClient>().CheckRights(versionId.Id);
                }
            }
        }
    }
}
