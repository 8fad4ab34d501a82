/*
 * Menu provider that takes its XML from the MenuXml entry of the VIP_Global global resources and
 * splits role lists on commas.
 */
using System.Web;

namespace RentaRel.Identity.Provider.WebControls.Impl.Configuration.Providers.XMLProvider {
    public class MenuXMLFileProvider : MenuXmlProviderBase {
        public override string XmlContent
        {
            get
            {
                return (string) HttpContext.GetGlobalResourceObject("VIP_Global", "MenuXml");
            }
        }

        public override char[] XmlSeparator
        {
            get { return new[] {','}; }
        }
    }
}
