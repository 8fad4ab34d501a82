namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki tekstowej do wpisu numeru REGON.
	/// </summary>
	public interface IRegonTextBox
		: IMaskedTextBox
	{
		/// <summary>
		/// Pobiera lub ustawia wartość kontrolki.
		/// </summary>
		string Regon
		{
			// Holds the REGON number as entered; IsValid checks this value rather than the raw
			// text of the box.
			get;
			set;
		}

		/// <summary>
		/// Pobiera wartość mówiącą czy wskazany przez właściwość <see cref="Regon"/> numer jest prawidłowy.
		/// </summary>
		/// <returns>
		/// true czy wskazany przez właściwość <see cref="Regon"/> numer jest;
		/// w przeciwnym przypadku false.
		/// </returns>
		bool IsValid();
	}
}
