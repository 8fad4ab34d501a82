using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Interfejs kontrolki bazowej dla kontrolek layoutu
    /// </summary>
    public interface ILayoutControl : ILayoutMethod
    {
        /// <summary>
        /// Instancja manageru
        /// </summary>
        ILayoutManager Manager { get; set; }

        /// <summary>
        /// Kontrolki potomne należące do layoutu
        /// </summary>
        ControlCollection Controls { get; }

        /// <summary>
        /// Właściwość opcji przekazanych do renderowania layoutu
        /// </summary>
        object OptionData { get; set; }
    }
}
