using System;
using System.Web.UI;
using System.Collections.ObjectModel;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki tekstowej.
	/// </summary>
	public interface ITextBox
		: ITextBoxMethod
	{
		#region Options
		/// <summary>
		/// Pobiera lub ustawia wartość URL'a dla funkcji automatycznego dopełniania tekstu
		/// nadanego przez AutoComplete.
		/// </summary>
		Uri AutocompleteUrl { get; set; }

        /// <summary>
        /// Client-side id used by generated script to find the input; DoNotRenderId removes it from
        /// the markup.
        /// </summary>
        string ClientID { get; }

		string Text { get; set; }

		/// <summary>
		/// Text shown while the box is empty, styled with DefaultTextCssClass; it must not be taken
		/// as a real value.
		/// </summary>
		string DefaultText { get; set; }

		/// <summary>
		/// Case the entered text is converted to as the user types.
		/// </summary>
		CaseType TextCaseType { get; set; }

		/// <summary>
		/// When true, a counter of entered characters is shown using SignsNumberPatternText and
		/// SignsNumberTextCssClass, so MaxLength should be set for it to mean anything.
		/// </summary>
		bool IsSignsNumberVisible { get; set; }

		/// <summary>
		/// Pattern for the character counter text shown when IsSignsNumberVisible is true.
		/// </summary>
		string SignsNumberPatternText { get; set; }

		/// <summary>
		/// The nullable AutoComplete options below stay unset when null, so the client library
		/// keeps its own default; set a value only to override it.
		/// </summary>
		AutoCompleteType AutoCompleteType { get; set; }
		/// <summary>
		/// Pobiera kolekcję danych dla funkcji autouzupełniania.
		/// </summary>
		Collection<IAutoCompleteItem> AutoCompleteData { get; }
		/// <summary>
		/// Pobiera lub ustawia wartość klucza CSS listy z wynikami kontrolki AutoComplete.
		/// </summary>
		string AutoCompleteResultsClass { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość klucza CSS listy Loading kontrolki AutoComplete.
		/// </summary>
		string AutoCompleteLoadingClass { get; set; }
		/// <summary>
		/// Pobiera lub ustawia ilość znaków, jakie zostaną wprowadzone przed uruchomieniem pracy AutoComplete.
		/// </summary>
		int? AutoCompleteMinChars { get; set; }
		/// <summary>
		/// Pobiera lub ustawia liczbę miliskeundy przed uruchomieniem trwającej pracy AutoComplete.
		/// </summary>
		int? AutoCompleteDelay { get; set; }
		/// <summary>
		/// Pobiera lub ustawia prawdę dając Autocompleter'owi rozróżnianie wielkość liter.
		/// </summary>
		bool? AutoCompleteMatchCase { get; set; }
		/// <summary>
		/// prawda umożliwiając podsekwencję rozważyć dopasowanie, i włączyć wstępnie pobrane wiadomości.
		/// </summary>
		bool? AutoCompleteMatchSubset { get; set; }
		/// <summary>
		/// Pobiera lub ustawia liczbę nie liczywszy, liczba autouzupełnia naprawdę pozycje do pokazania
		/// jako rozwijająca się lista pozycji.
		/// </summary>
		int? AutoCompleteMax { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy należy wymusić dopasowanie wpisanego tekstu.
		/// </summary>
		bool? AutoCompleteMustMatch { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą o tym czy ma być ustawione funkcja autouzupełniania.
		/// </summary>
		bool? AutoCompleteAutoFill { get; set; }
		/// <summary>
		/// Pobiera lub ustawia szerokość brzegu rozciągająca się jest wydrukowany w pikselach.
		/// </summary>
		int? AutoCompleteWidth { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy autouzupełniania jest ustawiane na wiele wartości, oddzielonych przecinkami. wiersze tekstu pozwalają wybierz wielokrotna  alternatywa, proponowana przez autouzupełnienie funkcjonują oddzieloną znakiem autocompleteMultipleSeparator.
		/// </summary>
		bool? AutoCompleteMultiple { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą o separatorze ciągu znaków w atrybucie <see cref="AutoCompleteMultiple"/>.
		/// </summary>
		string AutoCompleteMultipleSeparator { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy słowa zostanie podświetlone.
		/// </summary>
		string AutoCompleteHighlight { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy lista będzie wyświetlana z paskiem przewijania.
		/// </summary>
		bool? AutoCompleteScroll { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość na ile pixeli można przewijać zawartość listy przy wyświetlaniu paska przewijania.
		/// </summary>
		int? AutoCompleteScrollHeight { get; set; }
		/// <summary>
		/// Pobiera lub ustawia zdarzenie zmiany zaznaczenia w autouzupełnianiu.
		/// </summary>
		AutoCompleteHandler AutoCompleteEvent { get; set; }
		/// <summary>
		/// Pobiera lub ustawia mód kontrolki <see cref="ITextBox"/>.
		/// </summary>
		TextBoxMode TextMode { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wyrównanie tekstu wewnątrz kontrolki <see cref="ITextBox"/>.
		/// </summary>
		TextAlignHorizontal TextAlignHorizontal { get; set; }
		/// <summary>
		/// Pobiera kolekcję atrybutów adresujących właściwość CSS.
		/// </summary>
		AttributeCollection Attributes { get; }
		/// <summary>
		/// Pobiera styl CSS kontrolki <see cref="ITextBox"/>.
		/// </summary>
		CssStyleCollection Style { get; }
		/// <summary>
		/// Pobiera lub ustawia nazwę klasy CSS kontrolki <see cref="ITextBox"/>.
		/// </summary>
		string CssClass { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klasę CSS odpowiadającą za wygląd kontrolki, kiedy do kontrolki zostanie
		/// wpisany domyślny tekst.
		/// </summary>
		string DefaultTextCssClass { get; set; }
		/// <summary>
		/// Pobiera lub ustawia klasę CSS odpowiadającą za wygląd kontrolki dla wprowadzonego tekstu z 
		/// <see cref="IsSignsNumberVisible"/> ustawienie na wartość true.
		/// </summary>
		string SignsNumberTextCssClass { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy kontrolka jest widoczna.
		/// </summary>
		bool Visible { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy kontrolka jest dostępna.
		/// </summary>
		bool Enabled { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy kontrolka zachowuje stan w ViewState.
		/// </summary>
		bool EnableViewState { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy kontrolka jest tylko do odczytu.
		/// </summary>
		bool ReadOnly { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy tekst ma być zawijany.
		/// </summary>
		bool Wrap { get; set; }
		/// <summary>
		/// Pobiera lub ustawia maksymalną długość wpisywanego tekstu.
		/// </summary>
		int MaxLength { get; set; }
		/// <summary>
		/// Pobiera lub ustawia szerokość kontrolki w znakach.
		/// </summary>
		int Columns { get; set; }
		/// <summary>
		/// Pobiera lub ustawia liczbę wierszy kontrolki.
		/// </summary>
		int Rows { get; set; }
		/// <summary>
		/// Pobiera lub ustawia tekst podpowiedzi kontrolki.
		/// </summary>
		string ToolTip { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy zmiana tekstu wywołuje postback.
		/// </summary>
		bool AutoPostBack { get; set; }
		/// <summary>
		/// Pobiera lub ustawia szerokość kontrolki.
		/// </summary>
		Unit Width { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wysokość kontrolki.
		/// </summary>
		Unit Height { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy identyfikator kontrolki ma nie być renderowany.
		/// </summary>
		bool DoNotRenderId { get; set; }
		#endregion
	}
}
