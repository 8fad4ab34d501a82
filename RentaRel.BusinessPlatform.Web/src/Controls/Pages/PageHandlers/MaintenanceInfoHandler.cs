/*
 * Concrete generic argument for MaintenanceInfo's Handler base. It adds only the IDontCheckUser
 * and IDontCheckRights interfaces.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;

using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
    public class MaintenanceInfoHandler : MaintenanceInfo, IDontCheckUser, IDontCheckRights
    {
    }
}
