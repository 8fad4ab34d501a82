/*
 * Page that, besides the IVbpBasePage members, exposes the UCBaseControl it currently shows and a
 * ControlNavigator.
 */
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Controls.Navigation.PageNavigation;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IVBPNavigationPage : IVbpBasePage, ICustomQueryStringPage
    {
        UCBaseControl CurrentControl { get; }

        ControlNavigator Navigator { get; }
    }
}
