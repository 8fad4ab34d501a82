// The WCF service contract that AuthenticateService implements: its public operations, faults as AuthenticateServiceFault.
using Account.ServiceLayer.DataTransfer;
using Account.ServiceLayer.Interfaces;
using Account.ServiceLayer;
using Account.Services.Contracts.AuthenticateService;
using Account.Services.FaultContracts;
using RentaRel.Identity.Provider.WebUI.Resources;
using Role.Services.Contracts.ProfileService;
using Role.Services;
using ServiceExceptionHandler.Common;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System;
using Vip.DomainModel.Events;

namespace Account.Services
{
    [ServiceContract]
    public interface IAuthenticateService
    {
        /// <summary>
        /// A FaultException&lt;AuthenticateServiceFault&gt; thrown by the implementation reaches
        /// WCF clients with its typed detail.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticateServiceFault))]
        AuthenticateResponse Authenticate(AuthenticateRequest a_request);

        /// <summary>
        /// This operation declares the same fault type, so a client can handle failures of both
        /// operations through one FaultException&lt;AuthenticateServiceFault&gt; catch.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticateServiceFault))]
        ChangePasswordResponse ChangePassword(ChangePasswordRequest a_request);
    }
}
