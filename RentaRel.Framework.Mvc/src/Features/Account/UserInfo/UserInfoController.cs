/*
 * Renders the current user's details as a partial view named UserInfo for authenticated GET
 * requests, with the controller's User as the model.
 */
using System.Security.Claims;
using System.Web.Mvc;
using System.Web.Security;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.Mvc.Filters.Attributes;
using Microsoft.Owin.Security;
using MvcCodeRouting.Web.Mvc;

namespace RentaRel.Framework.Mvc.Features.Account.UserInfo
{
	public class UserInfoController : MvcController
	{
		[HttpGet, Authorize, DefaultAction]
        public ActionResult UserInfo()
		{
			return PartialView("UserInfo", User);
		}
    }
}
