/*
 * Concrete type that RightUnavaliable passes to Handler as its generic argument. It adds only the
 * IDontCheckRights interface, and all page behaviour comes from RightUnavaliable.
 */
using System.Web.UI;

using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web.Controls.Pages;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Common.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
    public class RightUnavaliableHandler : RightUnavaliable, IDontCheckRights
    {
    }
}
