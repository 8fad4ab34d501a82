using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Wspólny interfejs elementów layoutu
    /// </summary>
    public interface ILayoutItem
    {
        /// <summary>
        /// Kontrolki potomne
        /// </summary>
        ControlCollection Controls { get; }
    }
}
