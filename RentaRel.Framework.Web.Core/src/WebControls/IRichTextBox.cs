using System;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs edytora <see cref="RichTextBox"/>.
	/// </summary>
	public interface IRichTextBox
		: IRichTextBoxMethod
	{
		/// <summary>
		/// Pobiera lub ustawia tekst.
		/// </summary>
		string Text
		{
			// Holds the editor content as markup, not plain text.
			get;
			set;
		}

		/// <summary>
		/// Pobiera lub ustawia wartość
		/// mówiącą czy kontrolka powinna być wyświetlona.
		/// </summary>
		bool Visible
		{
			get;
			set;
		}

		/// <summary>
		/// Pobiera lub ustawia wartość
		/// mówiącą czy komponent powinien być dostępny.
		/// </summary>
		bool Enabled
		{
			get;
			set;
		}
		/// <summary>
		/// Pobiera lub ustawia maksymalną długość wpisywaego tekstu.
		/// Wartość 0 oznacza brak ograniczenia.
		/// </summary>
		int MaxLength
		{
			get;
			set;
		}
		/// <summary>
		/// Pobiera lub ustawia szerokość textarea
		/// </summary>
		int Columns
		{
			get;
			set;
		}
		/// <summary>
		/// Pobiera lub ustawia wysokość textarea
		/// </summary>
		int Rows
		{
			get;
			set;
		}
		/// <summary>
		/// When true, Enter inserts a line break instead of a new paragraph.
		/// </summary>
		bool ForceBrNewlines
		{
			get;
			set;
		}
		/// <summary>
		/// Stylesheet loaded inside the editing area so content looks as it will when shown.
		/// </summary>
		Uri ContentCssUrl
		{
			get;
			set;
		}
		/// <summary>
		/// Language code for the editor interface.
		/// </summary>
		string Language
		{
			get;
			set;
		}

		/// <summary>
		/// Pobiera lub ustawia tryb pracy edytora WYSIWYG.
		/// </summary>
		RichTextBoxMode Mode
		{
			get;
			set;
		}

		
		/// <summary>
		/// Pobiera kolekcję mówiącą jakie przyciski mają być widoczne w edytorze.
		/// Atrybut <see cref="Mode"/> musi mieć ustawioną wartość <see cref="RichTextBoxMode.Custom"/>.
		/// </summary>
		Collection<RichTextBoxInterfaceOption> InterfaceOptions
		{
			// Read only when Mode is Custom; in other modes the preset button set applies and this
			// collection has no effect.
			get;
		}

		/// <summary>
		/// Pobiera lub ustawia pierwszą linię przycisków.
		/// </summary>
		Collection<string> ButtonsLine1
		{
			// The four button lines are rendered top to bottom as separate toolbar rows; an empty
			// line gives no row.
			get;
			set;
		}

		/// <summary>
		/// Pobiera lub ustawia drugą linię przycisków.
		/// </summary>
		Collection<string> ButtonsLine2
		{
			get;
			set;
		}

		/// <summary>
		/// Pobiera lub ustawia trzecią linię przycisków.
		/// </summary>
		Collection<string> ButtonsLine3
		{
			get;
			set;
		}

		/// <summary>
		/// Pobiera lub ustawia czwartą linię przycisków.
		/// </summary>
		Collection<string> ButtonsLine4
		{
			get;
			set;
		}
		/// <summary>
		/// Pobiera lub ustawia temat edytora.
		/// </summary>
		string Theme
		{
			get;
			set;
		}
		/// <summary>
		/// Pobiera lub ustawia lokalizację toolbara.
		/// </summary>
		string ToolbarLocation
		{
			get;
			set;
		}
		/// <summary>
		/// Pobiera dołączane pluginy.
		/// </summary>
		Collection<string> Plugins
		{
			// Plugin names added to the editor; buttons in the lines that need a plugin only work
			// when it is listed here.
			get;
		}
		/// <summary>
		/// Pobiera lub ustawia wartość byłączającą pasek statusu.
		/// </summary>
		bool StatusBar
		{
			get;
			set;
		}
		/// <summary>
		/// Pobiera lub ustawia wartość włączającą zmianę rozmiaru edytora.
		/// </summary>
		bool Resize
		{
			get;
			set;
		}
	}
}
