using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs panela w komponencie splitter.
	/// </summary>
	public interface ISplitterPanel
	{
		/// <summary>
		/// Pobiera lub ustawia klasę CSS splittera.
		/// </summary>
		string CssClass { get; set; }
		/// <summary>
		/// Pobiera kolekcję styli CSS splittera.
		/// </summary>
		CssStyleCollection Style { get; }
		/// <summary>
		/// Pobiera lub ustawia wartość Height splitter'a.
		/// </summary>
		Unit Height { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość Width splitter'a.
		/// </summary>
		Unit Width { get; set; }
	}
}
