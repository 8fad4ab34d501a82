// The WCF service contract that RoleService implements: its public operations, faults as RoleServiceFault.
using Role.Services.FaultContracts;
using ServiceExceptionHandler.Common;
using System.Collections.Generic;
using System.Security.Permissions;
using System.ServiceModel.Activation;
using System.ServiceModel;

namespace Role.Services
{
    [ServiceContract]
    public interface IRoleService
    {
        /// <summary>
        /// Three operations return the same GetRolesResponse. Only their request types and
        /// operation names tell them apart.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RoleServiceFault))]
        Contracts.RoleService.GetRolesResponse GetAllRoles4Profile(Contracts.RoleService.GetAllRoles4ProfileRequest a_request);

        [OperationContract]
        [FaultContract(typeof(RoleServiceFault))]
        Contracts.RoleService.GetRolesResponse GetAllRoles4Application(Contracts.RoleService.GetAllRoles4ApplicationRequest a_request);

        [OperationContract]
        [FaultContract(typeof(RoleServiceFault))]
        Contracts.RoleService.GetRolesResponse GetRoles4AccountInApplication(Contracts.RoleService.GetRoles4AccountInAppliactionRequest a_request);

        /// <summary>
        /// This operation looks up accounts by role name and has its own response type. Like the
        /// others, it declares RoleServiceFault as its typed fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(RoleServiceFault))]
        Contracts.RoleService.GetAccountsInRoleByRoleNameResponse GetAccountsInRoleByRoleName(Contracts.RoleService.GetAccountsInRoleByRoleNameRequest a_request);
    }
}
