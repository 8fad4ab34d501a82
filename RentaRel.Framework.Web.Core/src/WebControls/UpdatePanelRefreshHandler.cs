/*
 * Parameterless void callback; IUpdatePanel.Refresh holds a delegate of this type.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public delegate void UpdatePanelRefreshHandler();
}
