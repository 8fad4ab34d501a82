using System.Web.UI;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs prealodera
	/// </summary>
	public interface IPreloader
		: IPreloaderMethod
	{
		/// <summary>
		/// Pobiera listę katalogów wymagających preloadingu.
		/// </summary>
		Collection<string> Folders { get; }
		/// <summary>
		/// Pobiera listę plików wymaganiających preloadingu.
		/// </summary>
		Collection<string> Files { get; }
		/// <summary>
		/// Pobiera wymagania dla danej strony w formie adresów URL.
		/// </summary>
		Collection<string> Links { get; }
		/// <summary>
		/// Pobiera kontrolki, które mają być załadowane
		/// </summary>
		Collection<Control> ControlsToLoad { get; }
		/// <summary>
		/// Pobiera lub ustawia stronę, na którą nastąpi przekierowanie.
		/// </summary>
		string RedirectToPage { get; set; }
	}
}
