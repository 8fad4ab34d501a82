/*
 * Answers role queries over WCF by handing each request to role and profile service-layer objects
 * resolved through ObjectBuilder. The three role operations wrap the service-layer result in a
 * GetRolesResponse. The account lookup instead goes through the profiles found by role name and
 * collects each profile's account. The class attributes name RoleServiceFault as the fault type
 * for its error behaviour.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Security.Permissions;
using RentaRel.Framework;
using RentaRel.Framework.Data.ServiceModel;
using System.ServiceModel.Activation;
using ServiceExceptionHandler.Common;
using Role.Services.FaultContracts;


namespace Role.Services
{
    [HasDataContext]
    [ErrorServiceBehavior(FaultType = typeof(RoleServiceFault))]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class RoleService : IRoleService
    {
        private readonly Role.ServiceLayer.Interfaces.IRoleServices m_roleServices;
        private readonly Role.ServiceLayer.Interfaces.IProfileServices m_profileServices;

        /// <summary>
        /// Both service-layer objects are resolved once for each service instance, so every
        /// operation on that instance shares them.
        /// </summary>
        public RoleService()
        {
            m_roleServices = ObjectBuilder.GetInstance<Role.ServiceLayer.Interfaces.IRoleServices>();
            m_profileServices = ObjectBuilder.GetInstance<Role.ServiceLayer.Interfaces.IProfileServices>();
        }

        /// <summary>
        /// The profile id is the only filter given; the other four arguments are passed as null.
        /// </summary>
        public Contracts.RoleService.GetRolesResponse GetAllRoles4Profile(Contracts.RoleService.GetAllRoles4ProfileRequest a_request)
        {
            // Each of these operations passes its raw result to GetRolesResponse, which filters to
            // active roles and expands grouped roles.
            return new Contracts.RoleService.GetRolesResponse(m_roleServices.GetActivedInProfile_WCF(a_request.ProfileId, null, null, null, null));
        }

        public Contracts.RoleService.GetRolesResponse GetAllRoles4Application(Contracts.RoleService.GetAllRoles4ApplicationRequest a_request)
        {
            return new Contracts.RoleService.GetRolesResponse(m_roleServices.GetActivedInApplication_WCF(a_request.AppId));
        }

        /// <summary>
        /// The account is identified by its name rather than an id, and the application by its id.
        /// </summary>
        public Contracts.RoleService.GetRolesResponse GetRoles4AccountInApplication(Contracts.RoleService.GetRoles4AccountInAppliactionRequest a_request)
        {
            return new Contracts.RoleService.GetRolesResponse(m_roleServices.Get4AccountInApp_WCF(a_request.AccountName, a_request.AppId));
        }

        public Contracts.RoleService.GetAccountsInRoleByRoleNameResponse GetAccountsInRoleByRoleName(Contracts.RoleService.GetAccountsInRoleByRoleNameRequest a_request)
        {
            // Each profile found contributes its account. The same account can appear more than
            // once if it has several profiles that hold the role.
            var profileDtsFound = m_profileServices.FindByRoleName_WCF(a_request.RoleName);

            // Accounts keep the order in which the profiles are returned, and if no profile is
            // found the response carries an empty list.
            var result = new List<ServiceLayer.AccountDT>();
            foreach ( var profile in profileDtsFound )
            {
                result.Add(profile.Account);
            }

            return new Contracts.RoleService.GetAccountsInRoleByRoleNameResponse(result);
        }
    }
}
