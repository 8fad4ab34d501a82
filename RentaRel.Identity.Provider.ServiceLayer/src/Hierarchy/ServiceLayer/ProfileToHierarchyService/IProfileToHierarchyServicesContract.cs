using System.CodeDom.Compiler;
using System.ServiceModel;

namespace Hierarchy.ServiceLayer.ProfileToHierarchyService {
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="ProfileToHierarchyService.IProfileToHierarchyServicesContract")]
    public interface IProfileToHierarchyServicesContract
    {
        
        [OperationContractAttribute(Action="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForProfile", ReplyAction="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForProfileResponse" +
            "")]
        GetUnitForProfileResponse GetUnitForProfile(GetUnitForProfileRequest a_request);
        
        [OperationContractAttribute(Action="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForUser", ReplyAction="http://tempuri.org/IProfileToHierarchyServicesContract/GetUnitForUserResponse")]
        GetUnitForUserResponse GetUnitForUser(GetUnitForUserRequest a_request);
        
        [OperationContractAttribute(Action="http://tempuri.org/IProfileToHierarchyServicesContract/UpdateUnit", ReplyAction="http://tempuri.org/IProfileToHierarchyServicesContract/UpdateUnitResponse")]
        UpdateUnitForProfileResponse UpdateUnit(UpdateUnitForProfileRequest a_request);
    }
}
