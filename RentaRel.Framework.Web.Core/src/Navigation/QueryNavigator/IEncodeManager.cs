/*
 * Declares a pair of string transforms, Encode and Decode, each taking and returning a string; how
 * values are transformed is left to implementers.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
    public interface IEncodeManager
    {
        string Encode(string a_strValue);

        string Decode(string a_strValue);
    }
}
