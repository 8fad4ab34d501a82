namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference {
    using System.Xml.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="HierarchyServiceReference.IHierarchyServicesContract")]
    public interface IHierarchyServicesContract {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHierarchyServicesContract/GetUnit", ReplyAction="http://tempuri.org/IHierarchyServicesContract/GetUnitResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.HierarchyServicesFault), Action="http://tempuri.org/IHierarchyServicesContract/GetUnitHierarchyServicesFaultFault" +
            "", Name="HierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.FaultContracts")]
        GetUnitResponse GetUnit(GetUnitRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHierarchyServicesContract/GetWorkplaceForAccount", ReplyAction="http://tempuri.org/IHierarchyServicesContract/GetWorkplaceForAccountResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.HierarchyServicesFault), Action="http://tempuri.org/IHierarchyServicesContract/GetWorkplaceForAccountHierarchySe" +
            "rvicesFaultFault", Name="HierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.FaultContracts")]
        GetWorkplaceForAccountResponse GetWorkplaceForAccount(GetWorkplaceForAccountRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHierarchyServicesContract/GetHierarchy", ReplyAction="http://tempuri.org/IHierarchyServicesContract/GetHierarchyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.HierarchyServicesFault), Action="http://tempuri.org/IHierarchyServicesContract/GetHierarchyHierarchyServicesFaultFault" +
            "", Name="HierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.FaultContracts")]
        GetHierarchyResponse GetHierarchy(GetHierarchyRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHierarchyServicesContract/GetSubunitsForUnit", ReplyAction="http://tempuri.org/IHierarchyServicesContract/GetSubunitsForUnitResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.HierarchyServicesFault), Action="http://tempuri.org/IHierarchyServicesContract/GetSubunitsForUnitHierarchySer" +
            "vicesFaultFault", Name="HierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.FaultContracts")]
        GetSubunitsForUnitResponse GetSubunitsForUnit(GetSubunitsForUnitRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHierarchyServicesContract/GetUnitHierarchiesForUnit", ReplyAction="http://tempuri.org/IHierarchyServicesContract/GetUnitHierarchiesForUnitRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.HierarchyServicesFault), Action="http://tempuri.org/IHierarchyServicesContract/GetUnitHierarchiesForUnitHiera" +
            "rchyServicesFaultFault", Name="HierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.FaultContracts")]
        GetHierarchiesForUnitResponse GetUnitHierarchiesForUnit(GetHierarchiesForUnitRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHierarchyServicesContract/GetPersonHierarchiesForPerson", ReplyAction="http://tempuri.org/IHierarchyServicesContract/GetPersonHierarchiesForPe" +
            "rsonResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.HierarchyServicesFault), Action="http://tempuri.org/IHierarchyServicesContract/GetPersonHierarchiesForPersonH" +
            "ierarchyServicesFaultFault", Name="HierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/Hierarchy.Services.FaultContracts")]
        GetHierarchiesForPersonResponse GetPersonHierarchiesForPerson(GetHierarchiesForPersonRequest a_request);
    }
}
