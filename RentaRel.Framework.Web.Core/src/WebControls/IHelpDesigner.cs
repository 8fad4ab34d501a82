/*
 * Help designer contract: a Mode switch between Display and Design, and a replaceable data
 * provider that loads and stores IHelpDesignerInfo entries.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IHelpDesigner : IHelpDesignerMethod
    {
        /// <summary>
        /// Tryb designera pomocy
        /// </summary>
        HelpDesignerMode Mode { get; set; }


        IHelpDesignerDataProvider DataProvider { get; set; }
    }
}
