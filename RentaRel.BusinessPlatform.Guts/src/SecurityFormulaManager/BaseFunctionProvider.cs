using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Guts.SecurityFormulaManager {
  /// <summary>
  /// Supplies functions to formulas, by name.
  /// </summary>
  public abstract class BaseFunctionProvider {
    private readonly Dictionary<string, Func<object[], object>> m_functions = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Gets the names of the functions supplied.
    /// </summary>
    public IEnumerable<string> FunctionNames => m_functions.Keys;

    /// <summary>
    /// Adds a function; one added again under the same name replaces the earlier one.
    /// </summary>
    protected void AddFunction(string a_name, Func<object[], object> a_function) {
      m_functions[a_name] = a_function;
    }

    /// <summary>
    /// Runs a function with its arguments.
    /// </summary>
    public object Invoke(string a_name, params object[] a_arguments) {
      Func<object[], object> function;
      if (!m_functions.TryGetValue(a_name, out function))
        throw new KeyNotFoundException(string.Format("There is no formula function '{0}'.", a_name));
      return function(a_arguments);
    }
  }
}
