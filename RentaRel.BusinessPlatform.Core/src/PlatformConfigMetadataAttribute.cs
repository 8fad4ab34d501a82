using System;
using System.ComponentModel.Composition;

using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// Exports a class as an <see cref="IApplicationConfiguration" /> for the given
  /// <see cref="PlatformElementType">platform elements</see>, exposed under the given configuration
  /// interface types.
  /// </summary>
  /// <seealso cref="ApplicationConfigurationMetadataBaseAttribute" />
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class PlatformConfigMetadataAttribute : ApplicationConfigurationMetadataBaseAttribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="PlatformConfigMetadataAttribute"/> class.
    /// </summary>
    /// <param name="a_target">The platform element(s) the configuration applies to; each flag set
    /// becomes one target name.</param>
    /// <param name="a_configurationTypes">Configuration interface types the configuration is
    /// registered under. If omitted, it is registered under its own type.</param>
    public PlatformConfigMetadataAttribute(PlatformElementType a_target, params Type[] a_configurationTypes) :
      base(a_target.ToTargets(), a_configurationTypes) { }
  }
}
