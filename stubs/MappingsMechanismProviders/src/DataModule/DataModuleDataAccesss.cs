// Stand-in for the mappings engine's data providers (MappingsMechanismProviders, not in the tree).
using System;
using MappingsMechanismBLL.DataAccess;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.DataModule.DataAccess;

namespace MappingsMechanismProviders.DataModule
{
  /// <summary>
  /// An element of a data structure as a mappings data source, named by the structure's id: mappings read and write
  /// its fields by path.
  /// </summary>
  public class DataModuleDataAccesss : AbstractDataAccess
  {
    private readonly Guid m_structureId;
    private readonly IDataElement m_element;

    public DataModuleDataAccesss(Guid a_structureId, IDataElement a_element, IDataAccess a_dataAccess)
    {
      m_structureId = a_structureId;
      m_element = a_element;
    }

    public override string ElementDataSource => m_structureId.ToString();

    public override object GetValue(string a_name) => m_element.Get(a_name);

    public override void SetValue(string a_name, object a_value) => m_element.Set(a_name, a_value);
  }
}
