/*
 * Service class for IAttributeService with no members of its own; its attributes map errors to
 * AttributeServiceFault and allow ASP.NET compatibility mode.
 */
using System.ServiceModel.Activation;
using Attribute.Services.FaultContracts;
using ServiceExceptionHandler.Common;
using RentaRel.Framework.Data.ServiceModel;

namespace Attribute.Services
{
	[HasDataContext]
	[ErrorServiceBehavior(FaultType = typeof(AttributeServiceFault))]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
	public class AttributeService : IAttributeService
	{
	}
}
