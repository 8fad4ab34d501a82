using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework;

using RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
	/// <summary>
	/// strona uruchamiająca mikroporces.
	/// </summary>
    public class StartMicroWorkflowHandler : StartMicroWorkflow
	{
    }
}
