// The WCF service contract that UserIntegrationService implements: its public operations, faults as UserIntegrationServiceFault.
using ServiceExceptionHandler.Common;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel.Activation;
using System.ServiceModel.Syndication;
using System.ServiceModel;
using UserIntegration.ServiceLayer.Interface;
using UserIntegration.Services.FaultContracts;

namespace UserIntegration.Services
{
    [ServiceContract]
    public interface IUserIntegrationServicesContract
    {
        [OperationContract]
        [FaultContract(typeof(UserIntegrationServiceFault))]
        Atom10FeedFormatter GetArticleInfoAtomDate(System.DateTime a_startTime);
    }
}
