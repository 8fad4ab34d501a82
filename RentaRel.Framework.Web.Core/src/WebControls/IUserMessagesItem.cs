using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs wykorzystywany przez komponent IUserMessages.
	/// </summary>
	public interface IUserMessagesItem
	{
		/// <summary>
		/// Pobiera lub ustawia zawartość wyświetlenego komunikatu.
		/// </summary>
		string Text { get; set; }
		/// <summary>
		/// Pobiera lub ustawia zawartość wyświetlanej informacji podczas najechania
		/// myszką na dany tekst.
		/// </summary>
		string Description { get; set; }
		/// <summary>
		/// Pobiera lub ustawia pozycję okna wyświetlającego komunikat.
		/// </summary>
		eUserMessagesLocation Location { get; set; }
		/// <summary>
		/// Pobiera lub ustawia identyfiuktor docelowego komunikatu.
		/// </summary>
		string TargetId { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą na jakim layerze ma być wygenerowany komunikat.
		/// </summary>
		eUserMessagesLayer Layer { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy komunikat ma zostać wyświetlony w tooltip'ie.
		/// </summary>
		bool Tooltip { get; set; }
	}
}
