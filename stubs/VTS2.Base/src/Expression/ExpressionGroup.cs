// Stands in for VTS2.Base.Expression.ExpressionGroup, the VTS2 engine's group of expressions sharing functions and data trees.
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;
using VTS2.Base.Data.CalcLang;
using VTS2.Base.Expression.CustomCode;

namespace VTS2.Base.Expression {
  /// <summary>
  /// A group of value expressions that share one set of functions and data trees.
  /// </summary>
  public class ExpressionGroup {
    private readonly List<ValueExpression> m_expressions = new List<ValueExpression>();
    private readonly Dictionary<string, ExprGroupDataProviderRegistration> m_dataProviders =
      new Dictionary<string, ExprGroupDataProviderRegistration>(StringComparer.OrdinalIgnoreCase);
    private readonly List<FunctionRegistration> m_functions = new List<FunctionRegistration>();

    /// <summary>
    /// Gets the expressions created in this group.
    /// </summary>
    public IList<ValueExpression> Expressions {
      get { return m_expressions.AsReadOnly(); }
    }

    /// <summary>
    /// Creates a new, empty expression belonging to this group.
    /// </summary>
    public ValueExpression CreateExpression() {
      var expression = new ValueExpression(this);
      m_expressions.Add(expression);
      return expression;
    }

    /// <summary>
    /// Registers a data tree: <paramref name="a_provider"/> gives its start record ("" names the
    /// default tree). A tree registered again replaces the old one.
    /// </summary>
    public ExprGroupDataProviderRegistration RegisterDataProvider(string a_name, Func<object, RecordSpec> a_provider) {
      var registration = new ExprGroupDataProviderRegistration(a_name ?? string.Empty, a_provider);
      registration.Group = this;
      m_dataProviders[registration.Name] = registration;
      return registration;
    }

    /// <summary>
    /// Removes the data tree named <paramref name="a_name"/>, if registered.
    /// </summary>
    public void UnregisterDataProvider(string a_name) {
      m_dataProviders.Remove(a_name ?? string.Empty);
    }

    /// <summary>
    /// Gets the registered data trees.
    /// </summary>
    public IEnumerable<ExprGroupDataProviderRegistration> DataProviders => m_dataProviders.Values;

    /// <summary>
    /// Registers functions under <paramref name="a_prefix"/> ("" for plain names);
    /// <paramref name="a_instanceFactory"/> makes the object instance functions run on.
    /// </summary>
    public void RegisterFunctionProvider(string a_prefix, VtsFunctionProvider a_provider, Func<object, object, object> a_instanceFactory) {
      m_functions.Add(new FunctionRegistration { Prefix = a_prefix ?? string.Empty, Provider = a_provider, Factory = a_instanceFactory });
    }

    /// <summary>
    /// Makes the runner that holds the data of the group's trees while expressions run.
    /// </summary>
    public ExpressionGroupRunner CreateGroupRunner(object a_host) {
      return new ExpressionGroupRunner(this, a_host);
    }

    internal CalcBindContext CreateBindContext() {
      var context = new CalcBindContext();
      foreach (var provider in m_dataProviders.Values) {
        context.Trees[provider.Name] = provider.DataProvider(null);
      }
      foreach (var function in m_functions) {
        var f = function;
        context.Functions.Add(new CalcFunctionSource(f.Prefix, f.Provider.Type, () => f.Provider.Instance));
      }
      return context;
    }

    internal IEnumerable<CalcFunctionSource> CreateRuntimeFunctions(object a_host) {
      foreach (var function in m_functions) {
        var f = function;
        var instance = new Lazy<object>(() => f.Factory?.Invoke(a_host, null) ?? f.Provider.Instance);
        yield return new CalcFunctionSource(f.Prefix, f.Provider.Type, () => instance.Value);
      }
    }

    private class FunctionRegistration {
      public string Prefix;
      public VtsFunctionProvider Provider;
      public Func<object, object, object> Factory;
    }
  }

  /// <summary>
  /// A data tree registered in an expression group.
  /// </summary>
  public partial class ExprGroupDataProviderRegistration {
    internal ExprGroupDataProviderRegistration(string a_name, Func<object, RecordSpec> a_provider) {
      Name = a_name;
      DataProvider = a_provider;
      Provider = new DataProviderInfo();
    }

    /// <summary>
    /// Gets the tree name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the function giving the start record of the tree.
    /// </summary>
    public Func<object, RecordSpec> DataProvider { get; }

    /// <summary>
    /// Gets the designer information of the tree.
    /// </summary>
    public DataProviderInfo Provider { get; }
  }

  /// <summary>
  /// Designer information of a data tree.
  /// </summary>
  public class DataProviderInfo {
    /// <summary>
    /// Gets or sets the text shown for the tree.
    /// </summary>
    public string Description { get; set; }
  }

  /// <summary>
  /// Holds, for one thread, the data of an expression group's trees.
  /// </summary>
  public class ExpressionGroupRunner {
    private readonly Dictionary<string, DataRecord> m_treeData = new Dictionary<string, DataRecord>(StringComparer.OrdinalIgnoreCase);

    internal ExpressionGroupRunner(ExpressionGroup a_group, object a_host) {
      Group = a_group;
      Host = a_host;
      Functions = a_group.CreateRuntimeFunctions(a_host).ToList();
    }

    /// <summary>
    /// Gets the group.
    /// </summary>
    public ExpressionGroup Group { get; }

    /// <summary>
    /// Gets the host the runner was made for.
    /// </summary>
    public object Host { get; }

    internal IReadOnlyList<CalcFunctionSource> Functions { get; }

    /// <summary>
    /// Sets the data of the tree <paramref name="a_registration"/>.
    /// </summary>
    public void ReLoadTreeData(ExprGroupDataProviderRegistration a_registration, DataRecord a_data) {
      m_treeData[a_registration.Name] = a_data;
    }

    internal CalcEvalContext CreateEvalContext(DataRecord a_default) {
      var context = new CalcEvalContext();
      foreach (var pair in m_treeData) {
        context.Trees[pair.Key] = pair.Value;
      }
      if (a_default != null || !context.Trees.ContainsKey(string.Empty)) {
        context.Trees[string.Empty] = a_default;
      }
      return context;
    }
  }
}
