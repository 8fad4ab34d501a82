/*
 * Variant of the process address that starts a micro workflow: it reuses WorkflowFile, VersionIds
 * and ToString from ProcessUrlData and overrides only the URL type and the navigation data.
 */
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;

namespace RentaRel.BusinessPlatform.Menu.UrlData
{
    public class MicroProcessUrlData : ProcessUrlData
    {
        [XmlIgnore]
        public override UrlType UrlType
        {
            get { return UrlType.MicroProcess; }
        }

        public override string GetUrl()
        {
            // The WorkflowFile id is sent as MicroWorkflowId, so the link starts a micro workflow
            // instead of a new regular workflow.
            return NavigationManager.GenerateElementLink(new StartMicroWorkflowNavigationData
                                                             {
                                                                 MicroWorkflowId = WorkflowFile
                                                             });
        }
    }
}
