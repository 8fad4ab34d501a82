/*
 * Storage for help entries: it looks one up by page URL and control ID, lists all entries for a
 * page, or sets one entry.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;


namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IHelpDesignerDataProvider
    {
        IHelpDesignerInfo GetHelpInfo(string a_strPageUrl, string a_strControlId);

        IHelpDesignerInfo[] GetHelpInfoList(string a_strPageUrl);

        void SetHelpInfo(IHelpDesignerInfo a_oHelpDesignerInfo);
    }
}
