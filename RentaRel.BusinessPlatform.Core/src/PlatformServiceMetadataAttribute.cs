using System;
using System.ComponentModel.Composition;

using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// Registers an exported class as an application service of the given type for the platform elements given.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class PlatformServiceMetadataAttribute : ApplicationServiceMetadataBaseAttribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="PlatformServiceMetadataAttribute"/> class.
    /// </summary>
    /// <param name="a_target">The platform element(s) the service is registered in.</param>
    /// <param name="a_serviceType">The type the service is registered as.</param>
    /// <param name="a_name">The registration's name, or <see langword="null"/> for the default one.</param>
    /// <param name="a_scope">The lifetime of the service.</param>
    public PlatformServiceMetadataAttribute(PlatformElementType a_target, Type a_serviceType, string a_name = null, Scope a_scope = Scope.Local) :
      base(a_target.ToTargets(), a_serviceType, a_name, a_scope) { }
  }
}
