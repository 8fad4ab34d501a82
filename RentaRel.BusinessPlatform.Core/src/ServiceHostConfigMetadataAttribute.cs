using System;
using System.ComponentModel.Composition;

using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// Exports a class as an <see cref="IApplicationConfiguration" /> of the services host, exposed under the given
  /// configuration interface types.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ServiceHostConfigMetadataAttribute : ApplicationConfigurationMetadataBaseAttribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceHostConfigMetadataAttribute"/> class.
    /// </summary>
    /// <param name="a_configurationTypes">Configuration interface types the configuration is registered under.</param>
    public ServiceHostConfigMetadataAttribute(params Type[] a_configurationTypes) :
      base(PlatformElementType.Server.ToTargets(), a_configurationTypes) { }
  }
}
