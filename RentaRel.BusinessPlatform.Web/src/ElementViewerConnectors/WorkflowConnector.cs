/*
 * Connects a WorkflowViewer to its navigation control by handing the work to a FormConnector. It
 * is exported as the web platform's element viewer connector for WorkflowViewer and
 * WorkflowNavigationData.
 */
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.BusinessPlatform.Core;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.Web.ElementViewerConnectors
{
    /// <summary>
    /// Łącznik
    /// </summary>
    [ApplicationServiceExport]
    [PlatformServiceMetadata(PlatformElementType.Web, typeof(IElementViewerConnector<WorkflowViewer, WorkflowNavigationData>))]
    public class WorkflowConnector : IElementViewerConnector<WorkflowViewer, WorkflowNavigationData>
    {
        /// <summary>
        /// Each instance creates and keeps its own FormConnector, which does the actual connecting.
        /// </summary>
        private readonly FormConnector _internalConnector = new FormConnector();

        /// <summary>
        /// Connect element viewer with navigation control
        /// </summary>
        /// <param name="a_elementViewer"><see cref="IElementViewer"/></param>
        /// <param name="a_navigationControl"><see cref="UCBaseControl"/></param>
        /// <param name="a_displayInfo"><see cref="WorkflowNavigationData"/></param>
        public void ConnectElement(WorkflowViewer a_elementViewer, UCBaseControl a_navigationControl, WorkflowNavigationData a_displayInfo)
        {
            // The form connector receives the viewer's InternalViewer and a new
            // FormNavigationData, not a_displayInfo.
            _internalConnector.ConnectElement(a_elementViewer.InternalViewer, a_navigationControl, new FormNavigationData());
        }
    }
}
