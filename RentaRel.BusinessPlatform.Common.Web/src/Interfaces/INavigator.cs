/*
 * Navigator identified by PageID that publishes a LoadControl event carrying ControlEventArgs.
 */
using RentaRel.BusinessPlatform.Common.Web.Controls.Navigation;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface INavigator
    {
        string PageID { get; }
        event System.EventHandler<ControlEventArgs> LoadControl;
    }
}
