// The WCF service contract that ProfileService implements: its public operations, faults as ProfileServiceFault.
using Role.Services.FaultContracts;
using ServiceExceptionHandler.Common;
using System.Collections.Generic;
using System.Security.Permissions;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System;

namespace Role.Services
{
    [ServiceContract]
    public interface IProfileService
    {
        /// <summary>
        /// A FaultException&lt;ProfileServiceFault&gt; from the implementation reaches clients with
        /// its typed detail.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ProfileServiceFault))]
        Contracts.ProfileService.GetProfilesResponse GetAllProfiles(Contracts.ProfileService.GetProfilesRequest a_request);

        /// <summary>
        /// The WCF operation name comes from the method name, so renaming either method changes the
        /// contract clients call.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ProfileServiceFault))]
        Contracts.ProfileService.GetPrimaryAccountProfileResponse GetPrimaryAccountProfile(Contracts.ProfileService.GetPrimaryAccountProfileRequest a_request);
    }
}
