using System.Runtime.Serialization;
using System.ServiceModel;

namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces
{
  /// <summary>
  /// The service listing the site's MVC controllers and their actions for the designer.
  /// </summary>
  [ServiceContract]
  public interface IMvcControllersService
  {
    [OperationContract]
    string[] GetControllers();

    [OperationContract]
    ActionDetails[] GetActions(string controller);
  }

  [DataContract]
  public class ActionDetails
  {
    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public ParameterDetails[] ParameterInfos { get; set; }
  }

  [DataContract]
  public class ParameterDetails
  {
    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string Type { get; set; }
  }
}
