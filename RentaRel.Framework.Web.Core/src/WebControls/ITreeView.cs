using System.Collections.ObjectModel;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interface kontrolki TreeView.
	/// </summary>
	public interface ITreeView
		: IClientSelect, ITreeViewMethod
	{
		/// <summary>
		/// Pobiera lub ustawia arkusz CSS, z którego będą zaczytywane style dla drzewa.
		/// </summary>
		string StyleCss { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość określającą czy mają się otwierać gałęzi przy załadowaniu drzewa.
		/// </summary>
		bool Collapsed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość określającą czy nalezy wyrenderować dzieci przy załadowaniu drzewa.
		/// </summary>
		bool Prerendered { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klucz pamięci ciasteczkowej do zapamiętywania zwiniętych/rozwiniętych
		/// gałęzi.
		/// </summary>
		string Persist { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość określającą czy gałęzie mają być tworzone unikatowo.
		/// </summary>
		bool Unique { get; set; }
		/// <summary>
		/// Pobiera lub ustawia reakcję na kliknięcie na danej gałęzi.
		/// </summary>
		string ClientClik { get; set; }
		/// <summary>
		/// Pobiera lub ustawia kolekcję pozycji startowych, będących podstawą do utworzenia TreeView.
		/// </summary>
		Collection<ITreeViewItem> StartItems { get; set; }
		/// <summary>
		/// Pobiera lub ustawia metodę odpowiedzialną za wyrenderowanie zawartości nadrzędnego
		/// folderu, wołana przy pustym ID.
		/// </summary>
		TreeViewRefreshHandler Refresh { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość ID nadrzędnego węzła.
		/// Domyślna wartość root.
		/// </summary>
		string ParentID { get; set; }
		/// <summary>
		/// Pobiera lub ustawia metodę do utworzenia pojedynczego węzła.
		/// </summary>
		string CreateNodeEvent { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wysokość drzewa.
		/// </summary>
		int? TreeHeight { get; set; }
		/// <summary>
		/// Pobiera lub ustawia szerokość drzewa
		/// </summary>
		int? TreeWidth { get; set; }
		/// <summary>
		/// Pobiera lub ustawia reakcję w przypadku zmiany przypisanej do kontrolki.
		/// </summary>
		string SelectionChanged { get; set; }
		/// <summary>
		/// Pobiera lub ustawia reakcję w przypadku zaznaczenia węzła.
		/// </summary>
		string BeforeSelection { get; set; }
		/// <summary>
		/// Pobiera lub ustawia reakcję przy wywołaniu triggera odświeżającego drzewo.
		/// </summary>
		string BeforeRefresh { get; set; }
	}
}
