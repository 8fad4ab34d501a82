// The WCF service contract that ProfileToHierarchyServices implements: its public operations, faults as ProfileToHierarchyServicesFault.
using ProfileToHierarchy.ServiceLayer.DataTransfer;
using ProfileToHierarchy.ServiceLayer.Interfaces;
using ProfileToHierarchy.Services.GetUnitForProfile;
using ServiceExceptionHandler.Common;
using System.ServiceModel.Activation;
using System.ServiceModel;

namespace ProfileToHierarchy.Services
{
    /// <summary>
    /// In WCF only members marked OperationContract are exposed, so this contract offers one
    /// operation; a method added here without that attribute stays invisible to clients.
    /// </summary>
    [ServiceContract]
    public interface IProfileToHierarchyServicesContract
    {
        /// <summary>
        /// A fault type not declared through FaultContract does not reach clients as a typed fault,
        /// so any new fault class the service throws needs its own attribute here.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FaultContracts.ProfileToHierarchyServicesFault))]
        GetUnitForProfileResponse GetUnitForProfile(GetUnitForProfileRequest a_request);
    }
}
