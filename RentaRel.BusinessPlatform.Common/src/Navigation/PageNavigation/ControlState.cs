using System;
using System.Collections;

namespace RentaRel.BusinessPlatform.Common.Navigation.PageNavigation {
  /// <summary>
  /// The saved state of a navigation step: the framework's control state (RentaRel.Framework.Web.Core).
  /// </summary>
  [Serializable]
  public class ControlState : RentaRel.Framework.Web.Core.Navigation.PageNavigator.ControlState {
    public ControlState() {
    }

    public ControlState(Hashtable a_hstState) : base(a_hstState) {
    }
  }
}
