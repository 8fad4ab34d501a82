using System;

namespace RentaRel.BusinessPlatform.Common.Navigation {
  /// <summary>
  /// The business platform's navigation data: the framework's navigation event data (RentaRel.Framework.Web.Core), whose
  /// string serialization and state round trip it keeps.
  /// </summary>
  [Serializable]
  public class EventArgNavigation : RentaRel.Framework.Web.Core.Navigation.EventArgNavigation {
  }

  /// <summary>
  /// Gives the platform's callers the framework's <c>Deserialize</c> of navigation data from view or
  /// control state.
  /// </summary>
  [Serializable]
  public abstract class EventArgNavigationAbstract : RentaRel.Framework.Web.Core.Navigation.EventArgNavigationAbstract {
  }
}
