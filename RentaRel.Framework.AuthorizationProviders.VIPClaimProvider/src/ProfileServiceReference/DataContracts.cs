// Data contracts of the ProfileServiceReference service reference: the request, response, fault and data
// transfer types its contract names, shaped after the identity provider's service messages.
namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.ProfileServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetProfilesRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService")]
    public partial class GetProfilesRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AppId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetProfilesResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService")]
    public partial class GetProfilesResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileDT[] Profiles { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetPrimaryAccountProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService")]
    public partial class GetPrimaryAccountProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ApplicationId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetPrimaryAccountProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService")]
    public partial class GetPrimaryAccountProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileDT Profile { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AddRoleToProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.AddRoleToProfile")]
    public partial class AddRoleToProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProfileId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RoleId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AddRoleToProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.AddRoleToProfile")]
    public partial class AddRoleToProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileResult ResultCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoveRoleFromProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.RemoveRoleFromProfile")]
    public partial class RemoveRoleFromProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProfileId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RoleId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoveRoleFromProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.RemoveRoleFromProfile")]
    public partial class RemoveRoleFromProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileResult ResultCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoveProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.RemoveProfile")]
    public partial class RemoveProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProfileId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoveProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.RemoveProfile")]
    public partial class RemoveProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileResult ResultCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreateProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.CreateProfile")]
    public partial class CreateProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AccountId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ApplicationId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateFrom { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> DateTo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileType ProfileType { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CreateProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.CreateProfile")]
    public partial class CreateProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileDT CreatedProfile { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileResult ResultCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.UpdateProfile")]
    public partial class UpdateProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateFrom { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> DateTo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProfileId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileType ProfileType { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.UpdateProfile")]
    public partial class UpdateProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileResult ResultCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.GetProfile")]
    public partial class GetProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProfileId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.Contracts.ProfileService.GetProfile")]
    public partial class GetProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileDT Profile { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProfileDT", Namespace="http://schemas.datacontract.org/2004/07/Role.ServiceLayer")]
    public partial class ProfileDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ActiveFrom { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ActiveTo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ProfileType ProfileType { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProfileServiceFault", Namespace="http://schemas.datacontract.org/2004/07/Role.Services.FaultContracts")]
    public partial class ProfileServiceFault : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExceptionMessage { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }
}
