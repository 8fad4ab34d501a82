using System;
using System.Collections.Generic;
using MappingsMechanismBLL.DataAccess;
using MappingsMechanismBLL.Executor;
using MappingsMechanismBLL.Mappings;
using MappingsMechanismProviders.DataModule;
using RentaRel.archITekt.Core.Api.Algorithms.Selectors;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.ModelDesignerPlugin.Helpers;
using RentaRel.Framework.Formula;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.ModelDesignerPlugin
{
  /// <summary>
  /// Runs a model on an element of a data structure: the mappings before write the model's inputs from the element
  /// (its data source named by the structure's id), the model computes its results, the mappings after write the
  /// element from them (the model's data source named by its id).
  /// </summary>
  public static class ModelDesignerElementExecutor
  {
    public static void ExecuteModel(Guid a_modelId, FormulaConfiguration a_configuration, MappingsCollectionList a_mappingsBefore,
      MappingsCollectionList a_mappingsAfter, Guid a_structureId, IDataElement a_element, IDataAccess a_dataAccess, DateTime a_modelDateTime)
    {
      var selector = new DateVersionSelector(a_modelDateTime);
      var runnable = ModelerHelper.GetModelerFacadeInstance().CreateRunnable(a_modelId);
      var model = runnable.CreateDataStructure(a_modelId, selector);
      var modelData = new ModelDataAccess(a_modelId, ((MdDataGroup)model).Record);
      var elementData = new DataModuleDataAccesss(a_structureId, a_element, a_dataAccess);
      Map(a_mappingsBefore, modelData, elementData, a_configuration);
      runnable.Execute(model, selector);
      Map(a_mappingsAfter, elementData, modelData, a_configuration);
    }

    private static void Map(MappingsCollectionList a_mappings, AbstractDataAccess a_target, AbstractDataAccess a_source, FormulaConfiguration a_configuration)
    {
      var sources = new Dictionary<string, AbstractDataAccess> { { a_source.ElementDataSource, a_source } };
      foreach (var mappings in a_mappings ?? new MappingsCollectionList())
      {
        new MappingsExecutor(mappings).Execute(a_target, sources, a_configuration);
      }
    }

    /// <summary>
    /// A model's record as a mappings data source, named by the model's id: mappings read and write its fields by path.
    /// </summary>
    private sealed class ModelDataAccess : AbstractDataAccess
    {
      private readonly Guid m_modelId;
      private readonly DataRecord m_record;

      public ModelDataAccess(Guid a_modelId, DataRecord a_record)
      {
        m_modelId = a_modelId;
        m_record = a_record;
      }

      public override string ElementDataSource => m_modelId.ToString();

      public override object GetValue(string a_name) => m_record.Get(a_name);

      public override void SetValue(string a_name, object a_value) => m_record.Set(a_name, a_value);
    }
  }
}
