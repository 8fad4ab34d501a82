using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs panela xompoentu wsparcia dla Layout Managera.
	/// </summary>
	public interface IPageLayoutPanel
	{
		/// <summary>
		/// Pobiera lub ustawia typ panela, wartości zdefiniowane w <see cref="ePanelType"/>.
		/// </summary>
		ePanelType Type { get; set; }
		/// <summary>
		/// Pobiera lub ustawia nazwę efektu dla komponentu <see cref="LayoutPanel"/>.
		/// </summary>
		eFxNameType FxName { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość szybkości efektu offsetu dla komponentu <see cref="LayoutPanel"/>.
		/// </summary>
		string FxSpeed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy komponent <see cref="LayoutPanel"/> ma wyświetlać 
		/// się jako zamknięty na początku załadowania strony.
		/// </summary>
		bool InitClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy komponent <see cref="LayoutPanel"/> ma nie wyświetlać
		/// się na początku załadowania strony.
		/// </summary>
		bool InitHidden { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość podpowiedzi wyświetlanej podczas najechania kursorem na
		/// resizer dla komponentu <see cref="LayoutPanel"/>.
		/// </summary>
		string ResizerTip { get; set; }

		/// <summary>
		/// Pobiera lub ustawia klasę CSS dla komponentu <see cref="LayoutPanel"/>.
		/// </summary>
		string CssPane { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klasę CSS dla resizer baru komponentu <see cref="LayoutPanel"/>.
		/// </summary>
		string CssResizer { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klasę CSS dla button komponentu <see cref="LayoutPanel"/>.
		/// </summary>
		string CssButton { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klasę CSS dla togglera komponentu <see cref="LayoutPanel"/>.
		/// </summary>
		string CssToggler { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość dlugości togglera w stanie Open.
		/// </summary>
		int TogglerLengthOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość dlugości togglera w stanie Closed.
		/// </summary>
		int TogglerLengthClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klucz wyrównania togglera w stanie Open.
		/// </summary>
		string TogglerAlignOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klucz wyrównania togglera w stanie Closed.
		/// </summary>
		string TogglerAlignClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość podpowiedzi togglera w stanie Open.
		/// </summary>
		string TogglerTipOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość podpowiedzi togglera w stanie Closed.
		/// </summary>
		string TogglerTipClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy toggler powinien byc ukryty podczas operacji
		/// slide.
		/// </summary>
		bool HideTogglerOnSlide { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość zajmowanych pixeli w stanie zamknięcia.
		/// </summary>
		int SpacingClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość zajmowanych pixeli w stanie przed otwarcie.
		/// </summary>
		int SpacingOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia liczbę pixeli zajmowaną przez komponent pane w layout'cie.
		/// </summary>
		int Size { get; set; }
		/// <summary>
		/// Pobiera lub ustawia maksymalną liczb pixeli zajmowaną przez komponent pane w layout'cie.
		/// </summary>
		int MaxSize { get; set; }
		/// <summary>
		/// Pobiera lub ustawia minimalną liczbę pixeli zajmowaną przez komponent pane w layout'cie.
		/// </summary>
		int MinSize { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy panel ma być rozszerzany po najechaniu kursorem.
		/// </summary>
		bool Slidable { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy opcja wymiarowania jest włączona.
		/// </summary>
		bool Resizable { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy panel posiada toolbar z nagłówkiem.
		/// </summary>
		bool IsHeader { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość nagłówka panela.
		/// </summary>
		string HeaderText { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy panel posiada toolbar z treścią stopki.
		/// </summary>
		bool IsFooter { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość stopki panela.
		/// </summary>
		string FooterText { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy panel ma być przypinalny.
		/// </summary>
		bool IsPinButton { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy panel posiada przycisk do zamykania.
		/// </summary>
		bool IsCloseButton { get; set; }

		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą o akcji otwarcia panelu.
		/// </summary>
		eTriggerOpenType SlideTriggerOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość klawisza specjalnego hotkey'a.
		/// </summary>
		eHotkeyModifierType HotkeyModifier { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą o połączeniu klawisza Ctrl lub Shift z
		/// hotckey'ami we współpracy z <see cref="HotkeyModifier"/>.
		/// </summary>
		string Hotkey { get; set; }
	}
}
