namespace RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Profile2HierarchyServiceReference {
    using System.Xml.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Profile2HierarchyServiceReference.IProfileToHierarchyServicesContract")]
    public interface IProfileToHierarchyServicesContract {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForProfile", ReplyAction="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForProfileRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Profile2HierarchyServiceReference.ProfileToHierarchyServicesFault), Action="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForProfil" +
            "eProfileToHierarchyServicesFaultFault", Name="ProfileToHierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.FaultContract" +
            "s")]
        GetUnitForProfileResponse GetUnitForProfile(GetUnitForProfileRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForUser", ReplyAction="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForUserRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Profile2HierarchyServiceReference.ProfileToHierarchyServicesFault), Action="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForUserPro" +
            "fileToHierarchyServicesFaultFault", Name="ProfileToHierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.FaultContract" +
            "s")]
        GetUnitForUserResponse GetUnitForUser(GetUnitForUserRequest a_request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProfileToHierarchyServicesContract/UpdateUnit", ReplyAction="http://tempuri.org/IProfileToHierarchyServicesContract/UpdateUnitResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.Profile2HierarchyServiceReference.ProfileToHierarchyServicesFault), Action="http://tempuri.org/IProfileToHierarchyServicesContract/UpdateUnitProfil" +
            "eToHierarchyServicesFaultFault", Name="ProfileToHierarchyServicesFault", Namespace="http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.FaultContract" +
            "s")]
        UpdateUnitForProfileResponse UpdateUnit(UpdateUnitForProfileRequest a_request);
    }
}
