using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kompozytu wsparcia dla Layout Managera.
	/// </summary>
	public interface IPageLayout
		: IPageLayoutMethod
	{
		#region Options
		/// <summary>
		/// Pobiera lub ustawia typ komponentu.
		/// </summary>
		eLayoutType Type { get; set; }
		/// <summary>
		/// Pobiera kolekcję atrybutów wskazanego taga.
		/// </summary>
		AttributeCollection AttributesCollection { get; }
		/// <summary>
		/// Pobiera kolekcję stylów CSS.
		/// </summary>
		CssStyleCollection StyleCollection { get; }
		/// <summary>
		/// Pobiera lub ustawia wartość szerokości kompozytu Page layout'a.
		/// </summary>
		Unit Width { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość wysokości kompozytu Page layout'a.
		/// </summary>
		Unit Height { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość zdefiniowanego efektu.
		/// </summary>
		eFxNameType FxName { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość szybkości zdefiniowanego efektu.
		/// </summary>
		string FxSpeed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy ma być ustawiony start stan Closed.
		/// </summary>
		bool InitClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy ma być ustawiony start stan Hidden.
		/// </summary>
		bool InitHidden { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość podpowiedzi umieszczonej podczas ruchu kursorem na 
		/// resizerze.
		/// </summary>
		string ResizerTip { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość klucza CSS danego komponentu.
		/// </summary>
		string CssPane { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość klucza CSS dla resizer bara.
		/// </summary>
		string CssResizer { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość klucza CSS dla button'a.
		/// </summary>
		string CssButton { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość klucza CSS dla togglera.
		/// </summary>
		string CssToggler { get; set; }
		/// <summary>
		/// Pobiera lub ustawia długość togglera w stanie w otwarciu.
		/// </summary>
		int TogglerLengthOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia długość togglera w stanie zamknięcia.
		/// </summary>
		int TogglerLengthClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klucz wyrównania togglera w stanie otwarcia.
		/// </summary>
		string TogglerAlignOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klucz wyrównania togglera w stanie zamknięcia.
		/// </summary>
		string TogglerAlignClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klucz podpowiedzi wyświetlanej podczas najechania kursorem na
		/// togglera w stanie otwarcia.
		/// </summary>
		string TogglerTipOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klucz podpowiedzi wyświetlanej podczas najechania kursorem na
		/// togglera w stanie zamknięcia.
		/// </summary>
		string TogglerTipClosed { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy toggler powinien chować się podczas slide'u.
		/// </summary>
		bool HideTogglerOnSlide { get; set; }
		/// <summary>
		/// Pobiera lub ustawia liczbę pixeli zajmowanych przez dany komponent.
		/// </summary>
		int Size { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość maksymalnych pixeli zajmowanych przez kompomen.
		/// </summary>
		int MaxSize { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość minimalnych pixeli zajmowanych przez kompomen.
		/// </summary>
		int MinSize { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość samopowiększającego się kompomentu.
		/// </summary>
		bool Slidable { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy dany kompomen może być wymiarowany.
		/// </summary>
		bool Resizable { get; set; }
		/// <summary>
		/// Pobiera lub ustawia akcję wyzwalającą otwarcie danego komponenty.
		/// </summary>
		eTriggerOpenType SlideTriggerOpen { get; set; }
		/// <summary>
		/// Pobiera lub ustawia akcję wyzwalającą zamknięcie danego komponenty.
		/// </summary>
		eTriggerCloseType SlideTriggerClose { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy dany komponent ma reagować na dokonania hotckey'a
		/// z klawiatury.
		/// </summary>
		bool EnableCursorHotkey { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość klawisza specjalnego hotckey'a.
		/// </summary>
		eHotkeyModifierType HotkeyModifier { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy dany komponent ma być wyświetlany.
		/// </summary>
		bool Visible { get; set; }
		#endregion Options
	}
}
