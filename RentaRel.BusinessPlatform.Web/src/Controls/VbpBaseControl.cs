using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Web.Controls
{
    /// <summary>
    /// Baza dla kontrolek użytkownika. Ze strony konkretnych kontrolek powinna dziedziczyć
    /// każda kontrolka, która może potrzebować informacji o bazowej stronie,
    /// na której znajduje sie dana kontrolka.
    /// </summary>
    public class VbpBaseControl : UCBaseControl
    {
        private IVbpBasePage m_page;
        /// <summary>
        /// Odczytaj bazwą stronę, na której zamieszczono kontrolkę.
        /// </summary>
        public IVbpBasePage AppPage
        {
            // Cached after the first lookup that finds an IVbpBasePage; while the page is not one,
            // the cast is retried on every read and null is returned.
            get { return m_page ?? (m_page = this.Page as IVbpBasePage); }
        }
    }
}
