using System;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki tooltip.
	/// </summary>
	public interface ITooltip
		: ITooltipMethod
	{
		/// <summary>
		/// Pobiera lub ustawia identyfikator kontrolki dla której tworzone jest okno tooltipa.
		/// </summary>
		string TargetClientID { get; set;}

        /// <summary>
        /// Pobiera lub ustawia tekst podpowiedzi.
        /// </summary>
        string Text { get; set;}

		/// <summary>
		/// Title shown in the tooltip header; also where the close widget sits when ClosePosition
		/// is TITLE.
		/// </summary>
		string Title { get; set; }
		/// <summary>
		/// Pobiera lub ustawia URL dla występujący na stronie, którego zawartość zostanie
		/// wyświetlona w oknie tooltipa.
		/// </summary>
		Uri Url { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość na tooltipie mówiącą o pozycji widget'u zamykającego
		/// tooltip.
		/// </summary>
		eTooltipClosePosition ClosePosition { get; set; }
        /// <summary>
        /// Pobiera lub ustawia tekst dla widgetu zamykającego Tooltip.
        /// </summary>
        string CloseText { get; set; }

		/// <summary>
		/// Pobiera lub ustawia offset pozycji X względem <see cref="TargetClientID" />.
		/// </summary>
		int OffsetLeft { get; set; }
		/// <summary>
		/// Pobiera lub ustawia offset pozycji Y względem <see cref="TargetClientID" />.
		/// </summary>
		int OffsetTop { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klasę CSS tooltipa.
		/// </summary>
		string CustomCssClass { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy tooltip otwarty może być tylko jeden, podczas
		/// bywania na <see cref="TargetClientID" />.
		/// </summary>
		bool BlockOnClick { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy tooltip powinien być przechowywany w pamięci
		/// podręcznej.
		/// </summary>
		bool Cache { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wskaźnik spoza pliku skryptu na metodę generującą zawartość okna tooltipa.
		/// </summary>
		TooltipHandler GetTooltip { get; set; }
		/// <summary>
		/// Pobiera lub ustawia ilość milisekund (<see cref="int" />), po jakim czasie chmurka znika.
		/// </summary>
		int DelayedClose { get; set; }

        /// <summary>
        /// When true, a click outside the tooltip closes it.
        /// </summary>
        bool OutsideClose { get; set; }

	}
}
