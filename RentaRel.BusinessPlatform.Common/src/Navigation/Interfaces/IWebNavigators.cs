using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces
{
  /// <summary>
  /// Sends the request on to the element a navigation data points at.
  /// </summary>
  public interface IRedirector<in T>
  {
    void Redirect(T navigationData, HttpContext context, bool transfer);
  }

  /// <summary>
  /// Opens the element a navigation data points at in a pop-up, by script added to the page.
  /// </summary>
  public interface IPopupBuilder<in T>
  {
    void PopupInPanel(T a_navigationData, HttpContext a_context, IPopupArgs a_popupArgs, string a_clientButtonId, IFormulaValueContext formulaValueContext = null);

    void PopupElement(T a_navigationData, HttpContext a_context, IPopupArgs a_popupArgs, string a_senderId, IFormulaValueContext formulaValueContext = null);

    /// <summary>
    /// Registers a script function opening the pop-up and returns its call for an onclick attribute.
    /// </summary>
    string RegisterJsMethodAndReturnName(T a_navigationData, IPopupArgs a_popupArgs, Control a_senderControl, IFormulaValueContext formulaValueContext = null);
  }

  /// <summary>
  /// Opens the element a navigation data points at in a new browser tab.
  /// </summary>
  public interface ITabBuilder<in T>
  {
    void OpenBrowserTab(T a_navigationData, HttpContext a_context);
  }
}
