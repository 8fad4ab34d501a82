/*
 * Gives a page access to the INavigator it uses.
 */
using RentaRel.BusinessPlatform.Common.Web.Controls.Navigation.PageNavigation;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IPageNavigator
    {
        INavigator Navigator { get; }
    }
}
