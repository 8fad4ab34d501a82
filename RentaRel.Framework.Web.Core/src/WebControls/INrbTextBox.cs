namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki tekstowej do wpisu numeru rachunku bankowego (format NRB).
	/// </summary>
	public interface INrbTextBox
		: IMaskedTextBox
	{
		/// <summary>
		/// Pobiera lub ustawia wartość kontrolki.
		/// </summary>
		string Nrb
		{
			// Holds the account number as entered; IsValid checks this value rather than the raw
			// text of the box.
			get;
			set;
		}

		/// <summary>
		/// Pobiera wartość mówiącą czy wskazany przez właściwość <see cref="Nrb"/> nr rachunku bankowego jest prawidłowy.
		/// </summary>
		/// <returns>
		/// true czy wskazany przez właściwość <see cref="Nrb"/> nr rachunku bankowego jest;
		/// w przeciwnym przypadku false.
		/// </returns>
		bool IsValid();
	}
}
