/*
 * Request and response contracts for fetching the unit hierarchy tied to one application id.
 */
using System.Runtime.Serialization;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;

namespace HierarchyToApplicationIntegration.Services.GetHierarchyForApplication
{
    [DataContract]
    public class GetHierarchyForApplicationRequest
    {
        [DataMember]
        public int ApplicationId { get; set; }
    }

    [DataContract]
    public class GetHierarchyForApplicationResponse
    {
        /// <summary>
        /// The hierarchy may be null, because the service passes null when no application has the
        /// id.
        /// </summary>
        public GetHierarchyForApplicationResponse(HierarchyDT a_hierarchy)
        {
            Hierarchy = a_hierarchy;
        }

        [DataMember]
        public HierarchyDT Hierarchy { get; set; }
    }
}
