using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Iterfejs dla komponentu Splitter.
	/// </summary>
	public interface ISplitter
		: ISplitterMethod
	{
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą o orientacji splitter'a.
		/// </summary>
		eSpliterOrientation Orientation { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy splitter ma używać systemowego okna jako
		/// swojego wymiaru.
		/// </summary>
		bool UseDefaultWindowSize { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość splitter'a.
		/// </summary>
		System.Web.UI.WebControls.Unit Height { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość splitter'a.
		/// </summary>
		Unit Width { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klasę CSS splitter'a.
		/// </summary>
		string CssClass { get; set; }
		/// <summary>
		/// Pobiera kolekcję styli splitter'a.
		/// </summary>
		CssStyleCollection Style { get; }
	}
}
