/*
 * One help entry identified by PageUrl and ControlId, the same pair
 * IHelpDesignerDataProvider.GetHelpInfo takes, with text, a link Url and a HelpType.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;


namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IHelpDesignerInfo
    {
        string PageUrl { get; set; }

        string ControlId { get; set; }

        string Text { get; set; }

        string Url { get; set; }

        HelpType Type { get; set; }
    }
}
