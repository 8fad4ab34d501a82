using System;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.archITekt.Sdo.Core;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core._VSDependent;

namespace RentaRel.BusinessPlatform.ModelDesignerPlugin
{
  /// <summary>
  /// Runs models and decision tables: SDO transformation files (user C# code, decision tables) that the version server
  /// keeps, each over a record of its data space, by the SDO engine (started here as in any host running its blocks).
  /// </summary>
  public class ModelerFacade
  {
    private readonly IVersionServerContent m_content;
    private readonly ISdoSpaceCatalog m_spaces;

    internal ModelerFacade()
    {
      Module.Init();
      m_content = ObjectBuilder.GetInstance<IVersionServerContent>();
      m_spaces = new SdoSpaceCatalog(VtsBlockRuntimeDependencies.AggregateDescriptionSource, NullFileSystemWatch.Instance,
        VersionServerFileProvider.Factory(SdoSystem.SdoDataSpace, "/"));
    }

    /// <summary>
    /// The run of the model kept under the id (the version server refuses an id naming nothing).
    /// </summary>
    public ModelRunnable CreateRunnable(Guid a_modelId)
    {
      return new ModelRunnable(SdoLoader.LoadFromDescription(m_content.GetValidContent<string>(a_modelId)).Meta, m_spaces);
    }
  }
}
