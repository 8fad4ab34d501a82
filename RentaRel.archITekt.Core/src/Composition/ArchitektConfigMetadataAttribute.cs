using System;
using System.ComponentModel.Composition;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.archITekt.Core.Composition
{
  /// <summary>
  /// Exports a class as an <see cref="IApplicationConfiguration"/> of an archITekt mode, exposed under the given
  /// configuration interface types.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class ArchitektConfigMetadataAttribute : ApplicationConfigurationMetadataBaseAttribute
  {
    public ArchitektConfigMetadataAttribute(ArchitektMode a_mode, params Type[] a_configurationTypes)
      : base(a_mode, a_configurationTypes)
    {
    }
  }
}
