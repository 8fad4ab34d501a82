using System;
using System.Collections;

namespace RentaRel.BusinessPlatform.Common.Navigation.Parameters {
  /// <summary>
  /// The values handed to a form or list opened by navigation, by parameter name.
  /// </summary>
  [Serializable]
  public class InputParameters : Hashtable {
    public InputParameters() : base(new Hashtable()) {
    }

    public InputParameters(IDictionary a_parameters) : base(a_parameters) {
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
