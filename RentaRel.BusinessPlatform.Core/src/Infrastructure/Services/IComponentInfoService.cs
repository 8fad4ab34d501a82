namespace RentaRel.BusinessPlatform.Core.Infrastructure.Services {
  /// <summary>
  /// Describes the component this process runs as.
  /// </summary>
  public interface IComponentInfoService {
    ComponentInfo ComponentInfo { get; }
  }
}
