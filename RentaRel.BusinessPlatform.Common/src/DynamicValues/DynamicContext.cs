using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// The context a dynamic handler (an action) runs in: the objects of the calling page offered as
  /// services, the formula values it fills and a description of where it was called from.
  /// </summary>
  public abstract class DynamicContext : IServiceProvider, IFormulaValueContext {
    private readonly IServiceProvider m_serviceProvider;

    protected DynamicContext(IServiceProvider a_serviceProvider) {
      m_serviceProvider = a_serviceProvider;
    }

    /// <summary>
    /// Reads the property of the given name from a context.
    /// </summary>
    protected abstract Func<object, object> this[string propertyName] { get; }

    /// <summary>
    /// The getters of the public properties of a context type, by property name.
    /// </summary>
    public static IDictionary<string, Func<object, object>> PrepareAccessors<T>() where T : DynamicContext {
      return typeof(T).GetProperties()
        .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
        .GroupBy(p => p.Name)
        .ToDictionary(g => g.Key, g => {
          var property = g.First();
          return (Func<object, object>)(o => property.GetValue(o));
        });
    }

    /// <summary>
    /// The objects of the context offered as services.
    /// </summary>
    public virtual IEnumerable<object> AvailableServices() {
      yield break;
    }

    /// <summary>
    /// The first available service of the type, else what the service provider gives.
    /// </summary>
    public virtual object GetService(Type a_srvType) {
      return AvailableServices().FirstOrDefault(a_srvType.IsInstanceOfType) ?? m_serviceProvider?.GetService(a_srvType);
    }

    public virtual string GetContextDescription() {
      return GetType().Name;
    }

    public virtual void FillFormulaConfiguration(FormulaConfiguration a_formulaConfiguration) {
    }

    /// <summary>
    /// The formula configuration the context fills.
    /// </summary>
    public FormulaConfiguration Configuration {
      get {
        var configuration = new FormulaConfiguration();
        FillFormulaConfiguration(configuration);
        return configuration;
      }
    }
  }

  /// <summary>
  /// Builds the dynamic context for an instance shown by a viewer.
  /// </summary>
  public interface IDynamicContextProvider {
    DynamicContext GetContext(object a_instance);
  }
}
