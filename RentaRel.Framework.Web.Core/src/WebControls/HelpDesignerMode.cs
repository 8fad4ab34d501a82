/*
 * Two modes for IHelpDesigner.Mode: Display, the zero default, and Design.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;


namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum HelpDesignerMode
    {
        Display,
        Design
    }
}
