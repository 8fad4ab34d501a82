using System.ServiceModel;

namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces
{
  /// <summary>
  /// Gives the designer the site's styles configuration (its StylesConfig file, texts localized).
  /// </summary>
  [ServiceContract]
  public interface IStylesConfigService
  {
    [OperationContract]
    string GetConfigContent();
  }
}
