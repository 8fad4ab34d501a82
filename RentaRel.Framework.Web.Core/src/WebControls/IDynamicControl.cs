using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Interfejs obsługujący kontrolki dynamiczne
    /// </summary>
    /// <typeparam name="T">Kontrolka rodzica</typeparam>
    public interface IDynamicControl<T>
    {
        /// <summary>
        /// ID kontrolki
        /// </summary>
        string ClientID { set; get; }

        /// <summary>
        /// Metoda inicjalizująca kontrolkę
        /// </summary>
        /// <param name="a_oControl"> Instancja kontrolki rodzica </param>
        void Init(T a_oControl);

        /// <summary>
        /// Metoda ładujące kontrolkę
        /// </summary>
        /// <param name="a_oControl"> Instancja kontrolki rodzica </param>
        void Load(T a_oControl);

        /// <summary>
        /// Metoda przygotowująca do wygenerowania kodu HTML dla kontrolki dynamicznej
        /// </summary>
        /// <param name="a_oControl">Instancja kontrolki rodzica</param>
        /// <param name="a_writer">Obiekt wykorzystywany do generacji HTML</param>
        void Render(T a_oControl, RenderDelegate a_ParentRender, HtmlTextWriter a_writer);

        /// <summary>
        /// Metoda renderuje otwarcie tagu kontejnera kontrolki
        /// </summary>
        /// <param name="a_oControl">Instancja kontrolki rodzica</param>
        /// <param name="a_writer">Obiekt wykorzystywany do generacji HTML</param>
        void RenderBeginTag(T a_oControl, RenderDelegate a_ParentRender, HtmlTextWriter a_writer);

        /// <summary>
        /// Metoda renderuje zamknięcie tagu kontejnera kontrolki
        /// </summary>
        /// <param name="a_oControl">Instancja kontrolki rodzica</param>
        /// <param name="a_writer">Obiekt wykorzystywany do generacji HTML</param>
        void RenderEndTag(T a_oControl, RenderDelegate a_ParentRender, HtmlTextWriter a_writer);

        /// <summary>
        /// Metoda obsługująca żądanie skierowane do kontrolki (np żądanie asynchroniczne)
        /// </summary>
        /// <param name="a_oControl">Instancja kontrolki rodzica</param>
        void ProcessPageRequest(T a_oControl);
    }
}
