namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki tekstowej do wpisu, określanego przez wyrażenie regularne.
	/// </summary>
	public interface IRegExpTextBox
		: ITextBox
	{
		/// <summary>
		/// Pobiera lub ustawia wyrażenie regularne ogranicze typ wpisywanych danych.
		/// Można wykorzystać zdefiniowane polecenia, wpisywane między nawiasem kwadratowym,
		/// np. [numeric], [alpha], [alphanumeric] i [digit].
		/// </summary>
		string RegularExpression { get; set; }
	}
}
