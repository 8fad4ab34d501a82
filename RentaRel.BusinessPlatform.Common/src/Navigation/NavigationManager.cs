using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.Navigation {
  /// <summary>
  /// Builds the links to the platform's elements (lists, forms, workflows, reports...).
  /// </summary>
  public static class NavigationManager {
    /// <summary>
    /// Builds the link to the element the navigation data points at, with the address builder the
    /// application registered for that kind of data.
    /// </summary>
    public static string GenerateElementLink<T>(T a_navigationData) {
      return ObjectBuilder.GetInstance<IAddressBuilder<T>>().GenerateLink(a_navigationData);
    }

    /// <summary>
    /// Builds the link for a page shown as the given kind (a pop-up kind is carried in the link).
    /// </summary>
    public static string GenerateElementLink<T>(T a_navigationData, PopupKind a_popupKind) {
      var builder = ObjectBuilder.GetInstance<IAddressBuilder<T>>();
      builder.PopupKind = a_popupKind;
      return builder.GenerateLink(a_navigationData);
    }

    /// <summary>
    /// Sends the request on to the element the navigation data points at: transferred on the server,
    /// or redirected in the browser (the response is not ended).
    /// </summary>
    public static void RedirectToElement<T>(T a_navigationData, System.Web.HttpContext a_context, bool a_transfer) {
      var link = GenerateElementLink(a_navigationData);
      if (a_transfer)
        a_context.Server.Transfer(link, false);
      else
        a_context.Response.Redirect(link, false);
    }

    /// <summary>
    /// Opens the element in a pop-up, by script added to the page (the pop-up builder the application registered).
    /// </summary>
    public static void PopupElement<T>(T a_navigationData, System.Web.HttpContext a_context, IPopupArgs a_popupArgs, string a_senderId,
      RentaRel.BusinessPlatform.Common.DynamicValues.IFormulaValueContext a_formulaValueContext = null) {
      ObjectBuilder.GetInstance<IPopupBuilder<T>>().PopupElement(a_navigationData, a_context, a_popupArgs, a_senderId, a_formulaValueContext);
    }

    /// <summary>
    /// Opens the element in a panel docked beside the sender.
    /// </summary>
    public static void PopupInPanel<T>(T a_navigationData, System.Web.HttpContext a_context, IPopupArgs a_popupArgs, string a_senderId,
      RentaRel.BusinessPlatform.Common.DynamicValues.IFormulaValueContext a_formulaValueContext = null) {
      ObjectBuilder.GetInstance<IPopupBuilder<T>>().PopupInPanel(a_navigationData, a_context, a_popupArgs, a_senderId, a_formulaValueContext);
    }

    /// <summary>
    /// Opens the element in a new browser tab.
    /// </summary>
    public static void OpenBrowserTab<T>(T a_navigationData, System.Web.HttpContext a_context) {
      ObjectBuilder.GetInstance<ITabBuilder<T>>().OpenBrowserTab(a_navigationData, a_context);
    }

    /// <summary>
    /// Shows the element in place of the navigation control's current one.
    /// </summary>
    public static void SwitchElement<T>(T a_navigationData, PageNavigation.ICBaseControl a_navigationControl) where T : EventArgNavigation {
      a_navigationControl.SwitchCurrent(a_navigationData);
    }

    /// <summary>
    /// Moves the navigation control on to the element (the way back leads to the current one).
    /// </summary>
    public static void NavigateToElement<T>(T a_navigationData, PageNavigation.ICBaseControl a_navigationControl) where T : EventArgNavigation {
      a_navigationControl.MoveNext(a_navigationData);
    }

    /// <summary>
    /// Reads the navigation data of the current request, with the address builder the application
    /// registered for that kind of data.
    /// </summary>
    public static bool TryParseQueryString<T>(out T a_navigationData) {
      return ObjectBuilder.GetInstance<IAddressBuilder<T>>().TryParseFromQueryString(out a_navigationData);
    }
  }
}
