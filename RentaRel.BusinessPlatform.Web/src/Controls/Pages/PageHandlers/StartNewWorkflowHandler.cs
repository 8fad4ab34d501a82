using System;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Web.Resources.Lang;

 

namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
    /// <summary>
    /// Strona inicjalizująca uruchomienie procesu.
    /// Alternatywą dla uruchomienia przez operację jest uruchomienie strony z parametrami.
    /// W parametrach musi zawierać się id procesu (Guid #).
    /// </summary>
    public class StartNewWorkflowHandler : StartNewWorkflow
    {
    }
}
