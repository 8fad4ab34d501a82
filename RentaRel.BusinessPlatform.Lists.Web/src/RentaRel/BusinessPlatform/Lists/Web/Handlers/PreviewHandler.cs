/*
 * Answers an authenticated post with a link to a form element opened in preview mode, built from
 * the posted element id and from navigation data read from the query string.
 */
using System.Web;
using System.Web.Services;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Lists.Web.Handlers
{
  [WebService(Namespace = "http://tempuri.org/")]
  [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
  public class PreviewHandler : AuthenticatedHttpHandler
  {
    protected override void ProcessUserRequest(HttpContext a_context)
    {
      base.ProcessUserRequest(a_context);
      string id = a_context.Request.Form["id"];
      ListWithPreviewHandlerNavigationData navigationData;
      ObjectBuilder.GetInstance<IAddressBuilder<ListWithPreviewHandlerNavigationData>>().TryParseFromQueryString(out navigationData);
      // If the query string does not parse into navigation data, the response body stays empty.
      if (navigationData == null)
        return;
      // The form and its mode come from the query string, and only the element id comes from the
      // post. The link asks for a simple page in preview, with no popup.
      a_context.Response.Write(NavigationManager.GenerateElementLink<FormNavigationData>(new FormNavigationData()
      {
        FormId = navigationData.FormId,
        ElementId = id,
        SimplePageMode = true,
        Async = navigationData.Async,
        FormMode = navigationData.Mode,
        FormOpenType = FormOpenType.Preview
      }, PopupKind.None));
    }
  }
}
