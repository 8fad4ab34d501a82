using RentaRel.BusinessPlatform.Web.Controls;

namespace RentaRel.BusinessPlatform.WebSite
{
  /// <summary>
  /// The site's application hooks: the business platform's (RentaRel.BusinessPlatform.Web).
  /// </summary>
  public class SiteHttpApplication : VbpHttpApplication
  {
  }
}
