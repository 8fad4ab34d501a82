// Data contracts of the HierarchyServiceReference service reference: the request, response, fault and data
// transfer types its contract names, shaped after the identity provider's service messages.
namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUnitRequest", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetUnit")]
    public partial class GetUnitRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> UniqueId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetUnitResponse", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetUnit")]
    public partial class GetUnitResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UnitDT Unit { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetWorkplaceForAccountRequest", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetWorkplaceForAccount")]
    public partial class GetWorkplaceForAccountRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int HierarchyId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetWorkplaceForAccountResponse", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetWorkplaceForAccount")]
    public partial class GetWorkplaceForAccountResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UnitDT WorkPlaceUnit { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchyRequest", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetHierarchy")]
    public partial class GetHierarchyRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchyResponse", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetHierarchy")]
    public partial class GetHierarchyResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HierarchyDT Hierarchy { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetSubunitsForUnitRequest", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetSubunitsForUnit")]
    public partial class GetSubunitsForUnitRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int HierarchyId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> UnitId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UnitPrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> UnitUniqueId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetSubunitsForUnitResponse", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetSubunitsForUnit")]
    public partial class GetSubunitsForUnitResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HierarchyItemDT HierarchyItem { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchiesForUnitRequest", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetHierarchiesForUnit")]
    public partial class GetHierarchiesForUnitRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UnitId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchiesForUnitResponse", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetHierarchiesForUnit")]
    public partial class GetHierarchiesForUnitResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] HierarchyIDs { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchiesForPersonRequest", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetHierarchiesForUnit")]
    public partial class GetHierarchiesForPersonRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountName { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetHierarchiesForPersonResponse", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.GetHierarchiesForUnit")]
    public partial class GetHierarchiesForPersonResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] HierarchyIDs { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UnitDT", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.ServiceLayer")]
    public partial class UnitDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Active { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AddressDT Address { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MasterUnitAfterMerge { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Published { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SecondaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid UniqueId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UnitTypeDT UnitType { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AddressDT", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.ServiceLayer")]
    public partial class AddressDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string City { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Street { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StreetNo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ZipCode { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UnitTypeDT", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.ServiceLayer")]
    public partial class UnitTypeDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Published { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Symbol { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyDT", Namespace="http://schemas.datacontract.org/2004/07/HierarchyTree.ServiceLayer.DataTransfer")]
    public partial class HierarchyDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HierarchyItemDT[] Roots { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid UniqueId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyItemDT", Namespace="http://schemas.datacontract.org/2004/07/HierarchyTree.ServiceLayer.DataTransfer")]
    public partial class HierarchyItemDT : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DisplayName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PrimaryId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HierarchyItemDT[] Subordinates { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SubordinatesCount { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HierarchyItemDT Superior { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid UniqueId { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.FaultContracts")]
    public partial class HierarchyServicesFault : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExceptionMessage { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }
}
