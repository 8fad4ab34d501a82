// Data contracts of the Hierarchy2ApplicationServiceReference service reference: the request, response, fault and data
// transfer types its contract names, shaped after the identity provider's service messages.
namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Hierarchy2ApplicationServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchyForApplicationRequest", Namespace="http://schemas.datacontract.org/2004/07/HierarchyToApplicationIntegration.Services.GetHierarchyForApplication")]
    public partial class GetHierarchyForApplicationRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ApplicationId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchyForApplicationResponse", Namespace="http://schemas.datacontract.org/2004/07/HierarchyToApplicationIntegration.Services.GetHierarchyForApplication")]
    public partial class GetHierarchyForApplicationResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HierarchyDT Hierarchy { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyDT", Namespace="http://schemas.datacontract.org/2004/07/HierarchyToApplicationIntegration.ServiceLayer.DataTransfer")]
    public partial class HierarchyDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyToApplicationIntegrationServicesFault", Namespace="http://schemas.datacontract.org/2004/07/HierarchyToApplicationIntegration.Services.FaultContracts")]
    public partial class HierarchyToApplicationIntegrationServicesFault : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExceptionMessage { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }
}
