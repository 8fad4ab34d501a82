using System.Web.UI;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interface pojedynczego węzła (TreeNode).
	/// </summary>
	public interface ITreeViewItem
	{
		/// <summary>
		/// Pobiera lub ustawia ID węzła.
		/// </summary>
		string Id { get; set; }

		/// <summary>
		/// Pobiera lub ustawia tekst wyświetlany przy węźle.
		/// </summary>
		string Text { get; set; }
		/// <summary>
		/// Kolekcja kontrolek podpinanych do TreeView.
		/// </summary>
		Collection<Control> Controls { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość True, jeżeli danze drzewo ma się otwierać.
		/// </summary>
		bool Expanded { get; set; }

		/// <summary>
		/// Pobiera lub ustawia klasy CSS węzła.
		/// </summary>
		string Classes { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy węzeł posiada dzieci.
		/// </summary>
		bool HasChildren { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość ID rodzica.
		/// </summary>
		string ParentId { get; set; }

		/// <summary>
		/// When true, the node is shown but cannot be selected.
		/// </summary>
		bool Disabled { get; set; }

		/// <summary>
		/// Pobiera lub ustawia kolejne ID drzewa nadrzędnego.
		/// </summary>
		Collection<string> Path { get; set; }

		/// <summary>
		/// Pobiera lub ustawia kolekcję dzieci węzła.
		/// </summary>
		Collection<ITreeViewItem> Children { get; set; }

		/// <summary>
		/// Any server-side object carried with the node; it is not rendered to the client.
		/// </summary>
		object AttachedObject { get; set; }
	}
}
