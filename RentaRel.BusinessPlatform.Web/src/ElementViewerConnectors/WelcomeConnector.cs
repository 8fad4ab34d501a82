/*
 * Satisfies the element viewer connector contract for the welcome viewer. ConnectElement wires
 * nothing: it subscribes to no events and keeps no viewer, navigator or display info.
 */
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Navigation;

namespace RentaRel.BusinessPlatform.Web.ElementViewerConnectors
{
  public class WelcomeConnector : IElementViewerConnector<WelcomeViewer, WelcomeNavigationData>
  {
    #region IElementViewerConnector<WelcomeViewer,WelcomeNavigationData> Members

    public void ConnectElement(WelcomeViewer elementViewer, UCBaseControl navigationControl, WelcomeNavigationData displayInfo)
    {
    }

    #endregion
  }
}
