// The WCF service contract that AttributeService implements: its public operations, faults as AttributeServiceFault.
using Attribute.Services.FaultContracts;
using ServiceExceptionHandler.Common;
using System.ServiceModel.Activation;
using System.ServiceModel;

namespace Attribute.Services
{
    [ServiceContract]
    public interface IAttributeService
    {
    }
}
