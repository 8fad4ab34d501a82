// Stand-in for the mappings engine (MappingsMechanismBLL, not in the tree).
using System.Collections.Generic;
using MappingsMechanismBLL.DataAccess;
using MappingsMechanismBLL.Mappings;
using RentaRel.Framework.Formula;

namespace MappingsMechanismBLL.Executor
{
  /// <summary>
  /// Runs a collection of mappings: each reads its source from the data source of that name and writes the target.
  /// </summary>
  public class MappingsExecutor
  {
    private readonly MappingsCollection m_mappings;

    public MappingsExecutor(MappingsCollection a_mappings)
    {
      m_mappings = a_mappings;
    }

    public void Execute(AbstractDataAccess a_target, IDictionary<string, AbstractDataAccess> a_sources, FormulaConfiguration a_configuration)
    {
      foreach (var mapping in m_mappings)
      {
        AbstractDataAccess source;
        if (!a_sources.TryGetValue(mapping.SourceDataSource ?? string.Empty, out source))
          continue;

        a_target.SetValue(mapping.Target, source.GetValue(mapping.Source));
      }

      if (!a_target.AutoCommit)
        a_target.Commit();
    }
  }
}
