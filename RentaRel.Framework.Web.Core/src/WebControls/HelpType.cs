/*
 * Presentation kind of an IHelpDesignerInfo entry; Tooltip is zero, the default.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;


namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum HelpType
    {
        Tooltip,
        QuestionMark,
        Open
    }
}
