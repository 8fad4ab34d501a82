using System;
using System.Collections;

namespace RentaRel.BusinessPlatform.Common.Navigation.Parameters {
  /// <summary>
  /// The values handed to a form or list opened by navigation, by parameter name.
  /// </summary>
  [Serializable]
  public class InputParameters : Hashtable {
    public InputParameters() {
    }

    public InputParameters(IDictionary a_parameters) : base(a_parameters) {
    }

    /// <summary>
    /// Gets the parameters as name and value entries.
    /// </summary>
    public new System.Collections.Generic.IEnumerable<DictionaryEntry> Values => System.Linq.Enumerable.Cast<DictionaryEntry>(this);

    /// <summary>
    /// Adds the parameters of <paramref name="a_other"/>; one already here keeps its value when
    /// <paramref name="a_keepExisting"/>, else takes the other's.
    /// </summary>
    public void MergeParameters(IDictionary a_other, bool a_keepExisting) {
      if (a_other == null)
        return;
      foreach (DictionaryEntry entry in a_other) {
        if (!a_keepExisting || !ContainsKey(entry.Key))
          this[entry.Key] = entry.Value;
      }
    }
  }

  /// <summary>
  /// Navigation data carrying input parameters.
  /// </summary>
  public interface INavigationArgsWithInputParameters {
    InputParameters Parameters { get; set; }
  }

  /// <summary>
  /// Keeps the input parameters of navigation between requests, under a key the address carries.
  /// </summary>
  public interface IFormParameters {
    string StoreParameters(INavigationArgsWithInputParameters a_navigationData, out Guid a_key);

    bool RestoreParameters(out InputParameters a_inputParameters, Guid? a_storedKey = null);
  }
}
