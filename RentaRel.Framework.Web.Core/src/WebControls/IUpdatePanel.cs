using System;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki Ajax <see cref="UpdatePanel"/>.
	/// </summary>
	public interface IUpdatePanel
		: IUpdatePanelMethod
	{
		/// <summary>
		/// Pobiera kolekcję poleceń wywołujących operację refreshowania kontrolki <see cref="UpdatePanel"/>.
		/// </summary>
		Collection<string> Triggers { get; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą o dołączeniu nagłówka HTML (metatagi i sekcja
		/// <head></head>) podczas przeładowania części strony.
		/// </summary>
		bool AttachHeader { get; set; }

		/// <summary>
		/// When true, only the panel's inner content is sent back on refresh, without the
		/// surrounding wrapper.
		/// </summary>
		bool PostOnlyInnerContent { get; set; }

		/// <summary>
		/// Address the panel loads its content from on refresh; Refresh is the server-side
		/// alternative.
		/// </summary>
		Uri Url { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy podczas ładownia strony ma być wyrenderowana jej zawartość.
		/// </summary>
		bool RenderContentOnStart { get; set; }
		/// <summary>
		/// Przeładowuje stronę na zadany adres URL (z możliwością przeładowania całej strony).
		/// </summary>
		/// <remarks>Dla normalnej strony wiąże się z pełnym odświeżeniem strony.</remarks>
		/// <param name="a_url">Adres URL do przekierowania.</param>
		void Redirect(Uri a_url);
		/// <summary>
		/// Pobiera lub ustawia metodę odpowiedzialną za wyrenderowanie zawartości <see cref="UpdatePanel" />.
		/// </summary>
        UpdatePanelRefreshHandler Refresh { get; set; }
		/// <summary>
		/// Pobiera lub ustawia metodę będącą trigerem na wywołanie metody Refresh za pośrednictwem Ajax.
		/// </summary>
		UpdatePanelRenderAjax RenderAjax { get; set; }
		/// <summary>
		/// Pobiera lub ustawia metodę o wartości <see cref="UpdatePanelPreRenderHandler" />, wywoływaną w momencie renderowania tego komponentu po raz pierwszy.
		/// </summary>
		UpdatePanelPreRenderHandler PreRenderRefresh { get; set; }
	}
}
