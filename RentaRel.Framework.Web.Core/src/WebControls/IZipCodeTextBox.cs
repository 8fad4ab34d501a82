namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki tekstowej do wpisu kodu pocztowego.
	/// </summary>
	public interface IZipCodeTextBox
		: IMaskedTextBox
	{
		/// <summary>
		/// Pobiera lub ustawia wartość kontrolki.
		/// </summary>
		string ZipCode
		{
			// Holds the postal code as entered; IsValid checks this value rather than the raw
			// text.
			get;
			set;
		}

		/// <summary>
		/// Pobiera wartość mówiącą czy wskazany przez właściwość <see cref="ZipCode"/> kod pocztowy jest prawidłowy.
		/// </summary>
		/// <returns>
		/// true czy wskazany przez właściwość <see cref="ZipCode"/> kod pocztowy jest;
		/// w przeciwnym przypadku false.
		/// </returns>
		bool IsValid();
	}
}
