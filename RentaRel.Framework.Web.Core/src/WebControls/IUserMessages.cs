using System.Web.UI;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs wykorzystywany przez komponent IUserMessages.
	/// </summary>
	public interface IUserMessages
	{
		/// <summary>
		/// Pobiera lub ustawia ID containera do którego zostaną użyte linki do informacji o
		/// błędach i ostrzeżeniach.
		/// </summary>
		string DocumentElementId { get; set; }
		/// <summary>
		/// Pobiera kolekcję informacji.
		/// </summary>
		Collection<IUserMessagesItem> Infos { get; }
		/// <summary>
		/// Pobiera kolekcję ostrzeżeń.
		/// </summary>
		Collection<IUserMessagesItem> Warnings { get; }
		/// <summary>
		/// Pobiera kolekcję komunikatów dla komponentu IUserMessages.
		/// </summary>
		Collection<IUserMessagesItem> Shields { get; }
		/// <summary>
		/// Pobiera kolekcję błędów.
		/// </summary>
		Collection<IUserMessagesItem> Errors { get; }
		/// <summary>
		/// Pobiera lub ustawia wartość indentyfikuja mówiącą czy dany komponent ma wyświetlać przyciski
		/// ukrywania i wyświetlania dla sekcji na layer'ze.
		/// </summary>
		bool ShowCollapseButtons { get; set; }

		/// <summary>
		/// Client script run when the message layer is hidden; OnShowScript is its counterpart on
		/// show.
		/// </summary>
		string OnHideScript { get; set; }

		string OnShowScript { get; set; }
	}
}
