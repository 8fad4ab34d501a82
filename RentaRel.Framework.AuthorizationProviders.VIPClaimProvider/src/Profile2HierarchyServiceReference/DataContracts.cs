// Data contracts of the Profile2HierarchyServiceReference service reference: the request, response, fault and data
// transfer types its contract names, shaped after the identity provider's service messages.
namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Profile2HierarchyServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUnitForProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    public partial class GetUnitForProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProfileId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUnitForProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    public partial class GetUnitForProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> UnitId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUnitForUserRequest", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForUser")]
    public partial class GetUnitForUserRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ApplicationId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUnitForUserResponse", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForUser")]
    public partial class GetUnitForUserResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> UnitId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateUnitForProfileRequest", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    public partial class UpdateUnitForProfileRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NewUnitID { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OldUnitID { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateUnitForProfileResponse", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    public partial class UpdateUnitForProfileResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsUpdated { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProfileToHierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.FaultContracts")]
    public partial class ProfileToHierarchyServicesFault : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExceptionMessage { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }
}
