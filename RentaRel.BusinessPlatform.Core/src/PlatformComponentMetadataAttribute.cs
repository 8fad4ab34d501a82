using System;
using System.ComponentModel.Composition;
using System.Linq;

using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// Exports a class as the <see cref="IApplicationComponent" /> of a platform module, for the platform elements it
  /// runs in; the module's name is the component's name, and the modules given last are the components it needs
  /// initialized first.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class PlatformComponentMetadataAttribute : ApplicationComponentMetadataBaseAttribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="PlatformComponentMetadataAttribute"/> class.
    /// </summary>
    /// <param name="a_module">The module the component belongs to.</param>
    /// <param name="a_target">The platform element(s) the component runs in; a composite element stands for each
    /// element it contains.</param>
    /// <param name="a_componentSource">The group the component is initialized with.</param>
    /// <param name="a_dependencies">The modules whose components are initialized before this one.</param>
    public PlatformComponentMetadataAttribute(PlatformModule a_module, PlatformElementType a_target, ApplicationComponentSource a_componentSource, params PlatformModule[] a_dependencies) :
      base(a_module.ToString(), a_target.ToTargets(), a_componentSource, a_dependencies.Select(a_dependency => a_dependency.ToString()).ToArray()) { }
  }
}
