/*
 * Returns the unit hierarchy of an application, looked up by id, to WCF callers. Each call opens a
 * scoped data context, resolves the application services from the object builder, and reads the
 * hierarchy from the application it finds. An unknown id yields a response with a null hierarchy
 * rather than an error.
 */
using System;
using System.Security.Permissions;
using HierarchyToApplicationIntegration.Services.FaultContracts;
using HierarchyToApplicationIntegration.Services.GetHierarchyForApplication;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;
using System.ServiceModel;
using System.ServiceModel.Activation;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ServiceModel;
using ServiceExceptionHandler.Common;

namespace HierarchyToApplicationIntegration.Services
{

    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [HasDataContext]
    [ErrorServiceBehavior(FaultType = typeof(HierarchyToApplicationIntegrationServicesFault))]
    public class HierarchyToApplicationIntegrationService : IHierarchyToApplicationIntegrationServices
    {
        #region IHierarchyToApplicationIntegrationServices Members

        public GetHierarchyForApplicationResponse GetHierarchyForApplication(GetHierarchyForApplicationRequest a_request)
        {
            using ( SimpleDataContextManager.CreateScoped() )
            {
                // The service is resolved on each call and is not held in a field.
                var hierarchyAppServices = ObjectBuilder.GetInstance<IApplicationServices>();

                var application = hierarchyAppServices.GetById_WCF(a_request.ApplicationId);

                if ( application != null )
                {
                    return new GetHierarchyForApplicationResponse(application. UnitHierarchy);
                }

                // When no application matches, the method returns an empty response, so callers
                // check Hierarchy for null instead of catching a fault.
                return new GetHierarchyForApplicationResponse(null);
            }
        }

        #endregion
    }
}
