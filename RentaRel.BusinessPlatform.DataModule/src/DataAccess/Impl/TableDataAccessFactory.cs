using RentaRel.BusinessPlatform.Core;
using RentaRel.Framework.Composition.ServiceLocation;

namespace RentaRel.BusinessPlatform.DataModule.DataAccess.Impl
{
  /// <summary>
  /// The workflow host's data accesses (its IDataAccess is made by this factory): a new <see cref="TableDataAccess"/>
  /// on the business database for each.
  /// </summary>
  [ApplicationServiceExport]
  [PlatformServiceMetadata(PlatformElementType.Service, typeof(IDataAccessFactory))]
  public class TableDataAccessFactory : IDataAccessFactory
  {
    public IDataAccess Create() => new TableDataAccess();
  }
}
