namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference {
    using System.Xml.Serialization;
    using System;
    using System.Runtime.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProfileServiceReference.IProfileService")]
    public interface IProfileService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/GetAllProfiles", ReplyAction="http://tempuri.org/IProfileService/GetAllProfilesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/GetAllProfilesProfileServiceFaultFault", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContrac" +
            "ts")]
        GetProfilesResponse GetAllProfiles(GetProfilesRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/GetPrimaryAccountProfile", ReplyAction="http://tempuri.org/IProfileService/GetPrimaryAccountProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/GetPrimaryAccountProfileProfileServiceFaultFault" +
            "", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        GetPrimaryAccountProfileResponse GetPrimaryAccountProfile(GetPrimaryAccountProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/AddRoleToProfile", ReplyAction="http://tempuri.org/IProfileService/AddRoleToProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/AddRoleToProfileProfileServiceFaultFault", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContrac" +
            "ts")]
        AddRoleToProfileResponse AddRoleToProfile(AddRoleToProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/RemoveRoleFromProfile", ReplyAction="http://tempuri.org/IProfileService/RemoveRoleFromProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/RemoveRoleFromProfileProfileServiceFaultFau" +
            "lt", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        RemoveRoleFromProfileResponse RemoveRoleFromProfile(RemoveRoleFromProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/RemoveProfile", ReplyAction="http://tempuri.org/IProfileService/RemoveProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/RemoveProfileProfileServiceFaultFault", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        RemoveProfileResponse RemoveProfile(RemoveProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/CreateProfile", ReplyAction="http://tempuri.org/IProfileService/CreateProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/CreateProfileProfileServiceFaultFault", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        CreateProfileResponse CreateProfile(CreateProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/UpdateProfile", ReplyAction="http://tempuri.org/IProfileService/UpdateProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/UpdateProfileProfileServiceFaultFault", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        UpdateProfileResponse UpdateProfile(UpdateProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileService/GetProfile", ReplyAction="http://tempuri.org/IProfileService/GetProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference.ProfileServiceFault), Action="http://tempuri.org/IProfileService/GetProfileProfileServiceFaultFault", Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
        GetProfileResponse GetProfile(GetProfileRequest a_request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProfileResult", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService")]
    public enum ProfileResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSpecified = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RoleOrProfileNotFound = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProfileNotFound = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RenameErrorEmptyName = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateFromLessThan1900 = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateToLessThan1900 = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateToLessThanDateFrom = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AccountOrApplicationNotFound = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AccountHasOtherPrimaryProfileForAppInPeriod = 9,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProfileType", Namespace="http://schemas.datacontract.org/2004/07/Role.DomainModel")]
    public enum ProfileType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Primary = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Secondary = 1,
    }
}
