using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.Forms
{
  /// <summary>
  /// The platform's controls module: the form definitions' core, which the forms component of the web element depends on.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.Controls, PlatformElementType.ApplicationComponent, ApplicationComponentSource.ClassfileInAssembly)]
  public sealed class ControlsComponent : FormsBaseComponent
  {
  }
}
