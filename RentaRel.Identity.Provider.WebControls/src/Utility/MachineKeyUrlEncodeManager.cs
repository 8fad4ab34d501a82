using System.Text;
using System.Web;
using System.Web.Security;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.Utility
{
    /// <summary>
    /// Protects navigation arguments put in addresses with the site's machine key (encrypted and signed), so
    /// users can neither read nor change them.
    /// </summary>
    public class MachineKeyUrlEncodeManager : IEncodeManager
    {
        private const string Purpose = "RentaRel.Navigation";

        public string Encode(string a_strValue)
        {
            return HttpServerUtility.UrlTokenEncode(MachineKey.Protect(Encoding.UTF8.GetBytes(a_strValue), Purpose));
        }

        public string Decode(string a_strValue)
        {
            return Encoding.UTF8.GetString(MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(a_strValue), Purpose));
        }
    }
}
