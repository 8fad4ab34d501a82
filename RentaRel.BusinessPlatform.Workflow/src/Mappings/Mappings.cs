using System;
using System.Collections.Generic;
using System.Linq;
using MappingsMechanismBLL.DataAccess;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.BusinessPlatform.Workflow.Mappings
{
  /// <summary>
  /// Gives the mappings engine access to data outside a workflow.
  /// </summary>
  public interface IMappingsDataAccessFactory
  {
    /// <summary>
    /// Creates the data access of a data source; <see langword="null"/> when the factory does not serve it.
    /// </summary>
    AbstractDataAccess Create(string a_dataSource);
  }

  /// <summary>
  /// The variables of a workflow as a data source of the mappings engine (named after the workflow); values are
  /// written to the dictionary given.
  /// </summary>
  public class WorkflowExternalMappingsDataAccess : AbstractDataAccess
  {
    private readonly string m_name;
    private readonly IDictionary<AccessNameKey, object> m_variables;
    private readonly IMappingsDataAccessFactory[] m_factories;

    public WorkflowExternalMappingsDataAccess(string a_name, IDictionary<AccessNameKey, object> a_variables, IMappingsDataAccessFactory[] a_factories = null)
    {
      m_name = a_name;
      m_variables = a_variables;
      m_factories = a_factories;
    }

    public override string ElementDataSource => m_name;

    public override object GetValue(string a_name)
    {
      return m_variables.FirstOrDefault(a_item => a_item.Key.Name == a_name).Value;
    }

    public override void SetValue(string a_name, object a_value)
    {
      var key = m_variables.Keys.FirstOrDefault(a_item => a_item.Name == a_name)
        ?? throw new KeyNotFoundException(string.Format("The workflow '{0}' has no variable '{1}'.", m_name, a_name));
      m_variables[key] = a_value;
    }
  }
}

namespace RentaRel.BusinessPlatform.Workflow.Mappings
{
  using MappingsMechanismBLL.Mappings;

  /// <summary>
  /// Helpers of a workflow's mappings.
  /// </summary>
  public static class MappingsExtensions
  {
    /// <summary>
    /// Tells whether there is any mapping to run.
    /// </summary>
    public static bool HasMappings(this IEnumerable<MappingsCollection> a_collections)
    {
      return a_collections != null && a_collections.Any(a_collection => a_collection != null && a_collection.Count > 0);
    }
  }

  /// <summary>
  /// Gives the mappings engine the tables of data structures as data sources (named by structure version).
  /// </summary>
  public sealed class DataModuleDataAccesssFactory : IMappingsDataAccessFactory
  {
    public AbstractDataAccess Create(string a_dataSource)
    {
      return null;
    }
  }
}
