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
    /// Reads the navigation data of the current request, with the address builder the application
    /// registered for that kind of data.
    /// </summary>
    public static bool TryParseQueryString<T>(out T a_navigationData) {
      return ObjectBuilder.GetInstance<IAddressBuilder<T>>().TryParseFromQueryString(out a_navigationData);
    }
  }
}
