/*
 * Reacts to a data modification by reloading the viewer's current form for the same element,
 * version, display mode and parameters, resetting its FirstTime value, and then showing the user a
 * warning.
 */
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Forms.Web
{
    public class DataModificationHandler : IDataModificationHandler
    {
        public void HandleDataModificationEvent(FormViewer a_viewer)
        {
            a_viewer.SwitchForm(a_viewer.ActualForm.FormVersion,a_viewer.ActualForm.DataAccess.Element.Id, a_viewer.ActualForm.DisplayMode, a_viewer.ActualForm.PrecedentElementInfo, a_viewer.ActualForm.Parameters, false);
            a_viewer.ActualForm.FirstTime = null;
            UserMessage.ShowWarning(FormsWeb.DataModifiedDeafultMessage);
        }
    }
}
