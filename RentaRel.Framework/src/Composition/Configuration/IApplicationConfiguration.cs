namespace RentaRel.Framework.Composition.Configuration
{
  /// <summary>
  /// The contract of a configuration part: a class exported under it (see
  /// <see cref="ApplicationConfigurationMetadataBaseAttribute"/>) is created in the configuration stage and
  /// registered in <see cref="ObjectBuilder"/> under its configuration interfaces.
  /// </summary>
  public interface IApplicationConfiguration
  {
  }
}
