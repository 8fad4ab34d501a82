/*
 * A component that reports its type as "info". ParseChildren(false) makes nested markup be parsed
 * as child controls rather than as properties.
 */
using System.Web.UI;

namespace RentaRel.Identity.Provider.WebUI.Components
{
    /// <summary>
    /// Kontrolka wyœwietlaj¹ca komunikaty kontroli g³ównej
    /// </summary>
    [ParseChildren(false)]
    public class UserMessageComponent : BaseComponent
    {
        public override string ComponentType
        {
            get { return "info"; }
        }
    }
}
