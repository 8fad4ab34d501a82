/*
 * Connects an element viewer to a navigation control, a UCBaseControl, together with the typed
 * navigation data to display.
 */
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IElementViewerConnector<T, TR> where T : IElementViewer where TR : EventArgNavigation
    {
        void ConnectElement(T elementViewer, UCBaseControl navigationControl, TR displayInfo);
    }
}
