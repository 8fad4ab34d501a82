using System;
using RentaRel.BusinessPlatform.Web;
using RentaRel.Framework.Mvc;

namespace RentaRel.BusinessPlatform.WebSite
{
  /// <summary>
  /// The site's application (Global.asax): RentaRel.Framework.Mvc's MvcApplicationBase, which runs the application
  /// hooks it finds in this assembly (SiteHttpApplication). The start waits for RentaRel.BusinessPlatform.Web's
  /// start-up work (its licence check among it) and fails with what failed there.
  /// </summary>
  public class Global : MvcApplicationBase
  {
    public override void Application_Start(object sender, EventArgs e)
    {
      Initializer.FinishLoading();
      base.Application_Start(sender, e);
    }
  }
}
