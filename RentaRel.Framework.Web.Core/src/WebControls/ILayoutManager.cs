using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Interfejs menagera layoutu
    /// </summary>
    public interface ILayoutManager
    {
        /// <summary>
        /// Renderowanie layoutu kontrolki na podstawie opcji layoutu
        /// </summary>
        /// <param name="a_Option">Opcje layoutu</param>
        /// <param name="a_control">Instancja kontrolki layoutu</param>
        /// <param name="a_writer">HtmlTextWriter</param>
        void Render(object a_Option, ILayoutControl a_control, HtmlTextWriter a_writer);

        /// <summary>
        /// Stworzenie domyślnych opcji dla managera
        /// </summary>
        /// <returns>Domyślne opcje</returns>

        object CreateDefaultOption();
    }
}
