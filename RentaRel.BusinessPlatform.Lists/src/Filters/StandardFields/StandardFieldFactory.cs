using System;
using System.Collections.Concurrent;

namespace RentaRel.BusinessPlatform.Lists.Filters.StandardFields {
  /// <summary>
  /// Builds the filter object a filter definition stands for: the object type registered for the definition's
  /// class, made with the definition.
  /// </summary>
  public static class StandardFieldFactory {
    private static readonly ConcurrentDictionary<Type, Type> Sm_objectTypes = new ConcurrentDictionary<Type, Type>();

    /// <summary>
    /// Registers the type of object built for definitions of <typeparamref name="TFlavour"/>.
    /// </summary>
    public static void Register<TFlavour, TObject>() where TFlavour : BySubclassFlavour {
      Sm_objectTypes[typeof(TFlavour)] = typeof(TObject);
    }

    public static object CreateAssociatedObject(BySubclassFlavour a_flavour) {
      if (Sm_objectTypes.TryGetValue(a_flavour.GetType(), out var objectType))
        return Activator.CreateInstance(objectType, a_flavour);
      throw new InvalidOperationException("No filter is registered for " + a_flavour.GetType().FullName + ".");
    }
  }
}
