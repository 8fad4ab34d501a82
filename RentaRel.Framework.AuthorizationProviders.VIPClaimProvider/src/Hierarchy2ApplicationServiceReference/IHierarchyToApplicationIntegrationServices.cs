namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Hierarchy2ApplicationServiceReference {
    using System.Xml.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Hierarchy2ApplicationServiceReference.IHierarchyToApplicationIntegrationServices" +
        "")]
    public interface IHierarchyToApplicationIntegrationServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHierarchyToApplicationIntegrationServices/GetHierarchyForAppl" +
            "ication", ReplyAction="http://tempuri.org/IHierarchyToApplicationIntegrationServices/GetHierarchyForAppl" +
            "icationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Hierarchy2ApplicationServiceReference.HierarchyToApplicationIntegrationServicesFault), Action="http://tempuri.org/IHierarchyToApplicationIntegrationServices/GetHierarchyFor" +
            "ApplicationHierarchyToApplicationIntegrationServicesFaultFault", Name="HierarchyToApplicationIntegrationServicesFault", Namespace="http://schemas.datacontract.org/2004/07/HierarchyToApplicationIntegration.Services.Fau" +
            "ltContracts")]
        GetHierarchyForApplicationResponse GetHierarchyForApplication(GetHierarchyForApplicationRequest a_request);
    }
}
