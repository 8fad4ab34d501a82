using System.ServiceModel;

namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces
{
  /// <summary>
  /// The service the designer asks for the runtime link of an element.
  /// </summary>
  [ServiceContract]
  [ServiceKnownType("GetKnownTypes", typeof(NavigationServiceKnownTypes))]
  public interface INavigationServiceClient
  {
    [OperationContract]
    string SetNavigationParams(EventArgNavigation a_navigationParams, string a_designerUserName, string a_designerWorkspace);
  }
}
