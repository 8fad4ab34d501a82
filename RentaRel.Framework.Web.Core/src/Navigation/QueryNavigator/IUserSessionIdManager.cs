/*
 * Returns a session identifier string for the HttpApplication instance passed in.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
    public interface IUserSessionIdManager
    {
        string GetUserSessionId(HttpApplication a_App);
    }
}
