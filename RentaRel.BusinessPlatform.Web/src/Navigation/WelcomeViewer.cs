/*
 * Element viewer with a fixed title that keeps no state and displays nothing.
 */
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
    public class WelcomeViewer : WebControl, IElementViewer
    {
        public string Title
        {
            get { return "Custom viewer"; }
        }

        public void AdjustState(IElementState state)
        {
        }

        public IElementState SnapshotState()
        {
            return null;
        }

        public void DisplayElement<T>(T navigationData) where T : EventArgNavigation
        {
        }

        public void DisplayElement(EventArgNavigation navigationData)
        {
            // Dynamic dispatch binds a derived argument to DisplayElement<T> with T as its runtime
            // type. An exact EventArgNavigation would bind back to this method, so that case and
            // null go to the generic form directly.
            if (navigationData == null || navigationData.GetType() == typeof(EventArgNavigation))
            {
                DisplayElement<EventArgNavigation>(navigationData);
                return;
            }
            DisplayElement((dynamic)navigationData);
        }
    }
}
