/*
 * Looks up one application by name for a WCF caller and wraps it in a response. The lookup runs
 * inside a scoped data context. A missing application surfaces as an exception, and the class
 * attributes declare ApplicationServicesFault as the service's fault type.
 */
using System;
using System.ServiceModel;
using System.Web;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ServiceModel;
using System.ServiceModel.Activation;
using ServiceExceptionHandler.Common;
using Application.Services.FaultContracts;


namespace Application.Services
{
    [HasDataContext]
    [ErrorServiceBehavior(FaultType = typeof(ApplicationServicesFault))]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class ApplicationServices : IApplicationServicesContract
    {
        public GetApplicationResponse GetApplication(GetApplicationRequest request)
        {
            // The scope is open for the whole block, so both the lookup and the building of the
            // response happen while the data context exists.
            using ( SimpleDataContextManager.CreateScoped() )
            {
                ServiceLayer.IApplicationServices appServices = ObjectBuilder.GetInstance<Application.ServiceLayer.IApplicationServices>();

                ServiceLayer.ApplicationDT serviceApp = appServices.GetByName_WCF(request.Name);

                // A null result means no application has that name. The method throws a plain
                // exception with the name in its message instead of returning an empty response.
                if ( serviceApp == null )
                    throw new System.Exception("Nie odnaleziono szukanej aplikacji o nazwie '" + request.Name + "'");

                return new GetApplicationResponse(serviceApp);
            }
        }
    }
}
