/*
 * Lets a page hand out its INavigator through one read-only property.
 */
using RentaRel.Framework.Web.Core.Navigation;

namespace RentaRel.Framework.Web.Core
{
    public interface IPageNavigator
    {
        INavigator Navigator { get; }
    }
}
