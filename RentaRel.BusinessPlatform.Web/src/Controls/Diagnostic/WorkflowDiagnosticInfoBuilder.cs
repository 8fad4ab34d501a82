using System;
using System.Web.UI;
// ReSharper disable CheckNamespace

namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    /// <summary>
    /// Kalsa zasilająca wzorcowo informacje diagnostyczne dla BP_WORKFLOW
    /// </summary>
    public class WorkflowDiagnosticInfoBuilder : DiagnosticInfoBuilder<BusinessPlatform.Workflow.Navigation.WorkflowNavigationData>
    {
        /// <summary>
        /// Workflow pages get no info element from this builder; the display condition below is
        /// always false, so this member is not meant to be reached through that path.
        /// </summary>
        public override DiagnosticInfoElement GetInfo(BusinessPlatform.Workflow.Navigation.WorkflowNavigationData a_eventArgNavigation, Control a_control)
        {
            throw new NotImplementedException("WFL 30");
        }

        /// <summary>
        /// Dla BaseWorfklow nie rejestruje się diagnostics info HtmlTable dla widoków samemu.
        /// </summary>
        public override bool DisplayDiagnosticInfoCondition(BusinessPlatform.Workflow.Navigation.WorkflowNavigationData a_eventArgNavigation)
        {
            // Always false, so the diagnostic HtmlTable is never registered for workflow views by
            // this builder.
            return false;
        }
    }
}
