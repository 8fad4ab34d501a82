namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference {
    using System.Xml.Serialization;
    using System;
    using System.Runtime.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RoleServiceReference.IRoleService")]
    public interface IRoleService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/GetAllRoles4Profile", ReplyAction="http://tempuri.org/IRoleService/GetAllRoles4ProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/GetAllRoles4ProfileRoleServiceFaultFault", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContrac" +
            "ts")]
        GetRolesResponse GetAllRoles4Profile(GetAllRoles4ProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/GetAccountsInRole", ReplyAction="http://tempuri.org/IRoleService/GetAccountsInRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/GetAccountsInRoleRoleServiceFaultFault", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        GetAccountsInRoleResponse GetAccountsInRole(GetAccountsInRoleRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/GetAccountsInRoleByRoleName", ReplyAction="http://tempuri.org/IRoleService/GetAccountsInRoleByRoleNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/GetAccountsInRoleByRoleNameRoleServiceFaultFault" +
            "", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        GetAccountsInRoleByRoleNameResponse GetAccountsInRoleByRoleName(GetAccountsInRoleByRoleNameRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/GetRoles4AccountInApplication", ReplyAction="http://tempuri.org/IRoleService/GetRoles4AccountInApplicationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/GetRoles4AccountInApplicationRoleServiceFaultFau" +
            "lt", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        GetRolesResponse GetRoles4AccountInApplication(GetRoles4AccountInAppliactionRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/GetAllRoles4Application", ReplyAction="http://tempuri.org/IRoleService/GetAllRoles4ApplicationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/GetAllRoles4ApplicationRoleServiceFaultFaul" +
            "t", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        GetRolesResponse GetAllRoles4Application(GetAllRoles4ApplicationRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/AddNewRole", ReplyAction="http://tempuri.org/IRoleService/AddNewRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/AddNewRoleRoleServiceFaultFault", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        AddNewRoleResponse AddNewRole(AddNewRoleRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/UpdateRole", ReplyAction="http://tempuri.org/IRoleService/UpdateRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/UpdateRoleRoleServiceFaultFault", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        UpdateRoleResponse UpdateRole(UpdateRoleRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/RemoveRole", ReplyAction="http://tempuri.org/IRoleService/RemoveRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/RemoveRoleRoleServiceFaultFault", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        RemoveRoleResponse RemoveRole(RemoveRoleRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/ActivateRole", ReplyAction="http://tempuri.org/IRoleService/ActivateRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/ActivateRoleRoleServiceFaultFault", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        ActivateRoleResponse ActivateRole(ActivateRoleRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoleService/DeactivateRole", ReplyAction="http://tempuri.org/IRoleService/DeactivateRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleServiceFault), Action="http://tempuri.org/IRoleService/DeactivateRoleRoleServiceFaultFault", Name="RoleServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        DeactivateRoleResponse DeactivateRole(DeactivateRoleRequest a_request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RoleResult", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.RoleService")]
    public enum RoleResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSpecified = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmptyName = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmptySymbol = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RoleNotFound = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RoleIsRelated = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SymbolExist = 6,
    }
}
