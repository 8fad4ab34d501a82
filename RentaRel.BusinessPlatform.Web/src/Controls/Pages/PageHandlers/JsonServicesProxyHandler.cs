/*
 * Supplies the concrete type that JsonServicesProxy passes as Handler's generic argument. It adds
 * no members, so the proxy control and the page without an html tag come from JsonServicesProxy.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web.Controls.Pages;

using RentaRel.Framework;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Services.JSon;




namespace RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers
{
    public class JsonServicesProxyHandler : JsonServicesProxy
    {
    }
}
