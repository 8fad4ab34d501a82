/*
 * Test endpoints that all render the UserInfo view with the current user, each behind a different
 * check: plain authentication, the Admin role, a bare Permissions attribute, and the TestRight
 * right.
 */
using System.Web.Mvc;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.Mvc.Filters.Attributes;

namespace RentaRel.Framework.Mvc.Features.Test.AuthenticationTest
{
    public class AuthenticationTestController : MvcController
    {
        [HttpGet]
        [Authorize]
        public ActionResult UserInfo()
        {
            return View( User );
        }

        [HttpGet]
        [Permissions( Roles = "Admin" )]
        public ActionResult AdminRole()
        {
            return View( "UserInfo", User );
        }

        [HttpGet]
        [Permissions]
        public ActionResult Authorize()
        {
            return View( "UserInfo", User );
        }

        [HttpGet]
        [Permissions( Rights = "TestRight" )]
        public ActionResult TestRight()
        {
            return View( "UserInfo", User );
        }
    }
}
