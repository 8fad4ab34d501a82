/*
 * Empty subclass of RightsMapping that serves as the generic argument RightsMapping hands to
 * Handler.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web.Controls.Rights;
using RentaRel.BusinessPlatform.Common.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
    public class RightsMappingHandler : RightsMapping
    {
    }
}
