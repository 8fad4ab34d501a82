/*
 * Logs the user out for the scheduler. The framework's LogOut controller runs on this request's
 * ControllerContext so it acts on the same response, then the token cookie is expired with a past
 * date.
 */
using RentaRel.Framework.Mvc;

namespace RentaRel.Scheduler.Web.Features.Scheduler
{
  using System;
  using System.Web;
  using System.Web.Mvc;

  using MvcCodeRouting.Web.Mvc;

  public class LogOutController : MvcController
  {
    [HttpGet, Authorize, DefaultAction]
    public ActionResult LogOut()
    {
      var legacyController = new Framework.Mvc.Features.Account.LogOut.LogOutController
      {
        ControllerContext = this.ControllerContext
      };
      legacyController.LogOut();

      this.Response.Cookies.Add(SchedulerController.StrictCookie(new HttpCookie(SchedulerController.TokenCookie)
      {
        HttpOnly = true,
        Expires = DateTime.UtcNow.AddMonths(-1)
      }));

      return this.JsonApi(true);
    }
  }
}
