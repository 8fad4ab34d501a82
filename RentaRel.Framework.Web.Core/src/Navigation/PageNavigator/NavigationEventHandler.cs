/*
 * Event signature used by ICBaseControl's navigation events: a sender plus EventArgNavigation.
 */
namespace RentaRel.Framework.Web.Core.Navigation.PageNavigator
{
    public delegate void NavigationEventHandler(object sender, EventArgNavigation e);
}
