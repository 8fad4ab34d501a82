// The WCF service contract that HierarchyToApplicationIntegrationService implements: its public operations, faults as HierarchyToApplicationIntegrationServicesFault.
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;
using HierarchyToApplicationIntegration.Services.FaultContracts;
using HierarchyToApplicationIntegration.Services.GetHierarchyForApplication;
using ServiceExceptionHandler.Common;
using System.Security.Permissions;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System;

namespace HierarchyToApplicationIntegration.Services
{
    [ServiceContract]
    public interface IHierarchyToApplicationIntegrationServices
    {
        /// <summary>
        /// This is the contract's only operation. A
        /// FaultException&lt;HierarchyToApplicationIntegrationServicesFault&gt; from the
        /// implementation reaches clients with its typed detail, and the WCF operation name is the
        /// method name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(HierarchyToApplicationIntegrationServicesFault))]
        GetHierarchyForApplicationResponse GetHierarchyForApplication(GetHierarchyForApplicationRequest a_request);
    }
}
