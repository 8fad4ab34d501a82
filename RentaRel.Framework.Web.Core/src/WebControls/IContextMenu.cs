/*
 * Context menu made from an ordered IContextMenuItem collection, attached to the element named by
 * TargetClientID; IContextMenuMethod adds a method that builds attach script for a given target
 * ID.
 */
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IContextMenu : IContextMenuMethod
    {
        Collection<IContextMenuItem> Items { get; }

        Unit Width { get; set; }

        string TargetClientID { get; set; }
    }
}
