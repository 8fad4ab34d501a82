/*
 * Empty MVC controller that adds no members to Controller.
 */
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Features
{
    public class BaseRootController : Controller
    {
    }
}
