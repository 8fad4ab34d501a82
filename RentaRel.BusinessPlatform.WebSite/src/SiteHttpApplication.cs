using RentaRel.BusinessPlatform.Web.Controls;

namespace RentaRel.BusinessPlatform.WebSite
{
  /// <summary>
  /// The site's application hooks: the business platform's (006).
  /// </summary>
  public class SiteHttpApplication : VbpHttpApplication
  {
  }
}
