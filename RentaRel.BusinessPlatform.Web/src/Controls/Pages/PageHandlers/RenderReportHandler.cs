/*
 * Concrete page type that RenderReport names as Handler's generic argument. It inherits
 * everything, so the access check and ReportsViewer layout come unchanged from RenderReport.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.ReportDesigner.Services;
using RentaRel.BusinessPlatform.Web.Controls.Report;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
    public class RenderReportHandler : RenderReport
    {
    }
}
