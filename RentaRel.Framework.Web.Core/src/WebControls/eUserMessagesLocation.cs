using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Komponent opcji lokalizacji.
	/// </summary>
	public enum eUserMessagesLocation
	{
		/// <summary>
		/// Wyświetlony po docelowym elemencie DOM z góry.
		/// </summary>
		top,
		/// <summary>
		/// Wyświetlony po docelowym elemencie DOM z prawej strony.
		/// </summary>
		right,
		/// <summary>
		/// Wyświetlony po docelowym elemencie DOM od dołu.
		/// </summary>
		bottom,
		/// <summary>
		/// Wyświetlony przed docelowym elementem DOM z lewej strony.
		/// </summary>
		left,
		/// <summary>
		/// Wyświetlony w docelowym elemencie DOM.
		/// </summary>
		highlight
	}
}
