// The WCF service contract that ApplicationServices implements: its public operations, faults as ApplicationServicesFault.
using Application.Services.FaultContracts;
using ServiceExceptionHandler.Common;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System.Web;
using System;

namespace Application.Services
{
    [ServiceContract]
    public interface IApplicationServicesContract
    {
        [OperationContract]
        [FaultContract(typeof(ApplicationServicesFault))]
        GetApplicationResponse GetApplication(GetApplicationRequest request);
    }
}
