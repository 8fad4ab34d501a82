using RentaRel.Framework.Mvc;

namespace RentaRel.BusinessPlatform.WebSite
{
  /// <summary>
  /// The site's application (Global.asax): 003's MvcApplicationBase, which runs the application hooks it finds
  /// in this assembly (SiteHttpApplication).
  /// </summary>
  public class Global : MvcApplicationBase
  {
  }
}
