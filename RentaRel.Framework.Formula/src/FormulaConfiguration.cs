using System.Collections.Generic;

namespace RentaRel.Framework.Formula {
  /// <summary>
  /// The data a formula is calculated with, stored under names (e.g. <c>UrlData</c>).
  /// </summary>
  public class FormulaConfiguration {
    #region Fields

    private readonly Dictionary<object, object> m_data = new Dictionary<object, object>();

    #endregion

    #region Methods

    /// <summary>
    /// Stores a value under a name, replacing the earlier one.
    /// </summary>
    public void SetData(string a_key, object a_value) {
      m_data[a_key] = a_value;
    }

    /// <summary>
    /// Stores a value under a key other than a name (e.g. the id of the data structure of a sub-form's record).
    /// </summary>
    public void SetData(object a_key, object a_value) {
      m_data[a_key] = a_value;
    }

    /// <summary>
    /// Gets the value stored under a name, or <see langword="null"/> if there is none.
    /// </summary>
    public object GetData(string a_key) {
      object value;
      return m_data.TryGetValue(a_key, out value) ? value : null;
    }

    #endregion
  }
}
