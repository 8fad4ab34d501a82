using System.Collections.ObjectModel;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Menu
{
    public interface IWebMenuControl
    {
        Collection<IMenuItem> Items { get; }

        /// <summary>
        /// Id IFrame do którego jest ładowana strona dla item'ów "Url".
        /// </summary>
        /// <value>Target IFrame Id.</value>
        object TargetIFrame { get; set; }

        string SubMenuCssClass { get; set; }

        string MenuItemTextCssClass { get; set; }

        /// <summary>
        /// Bieżący styl wyboru elementu menu
        /// </summary>
        /// <value>Bieżący styl wyboru elementu menu</value>
        TableItemStyle SelectedMenuItemStyle { get; set; }

        /// <summary>
        /// Bieżący styl wyboru elementu menu
        /// </summary>
        /// <value>Bieżący styl wyboru elementu menu</value>
        TableItemStyle UnselectedMenuItemStyle { get; set; }

        string ApplicationPath { get; set; }
    }
}
