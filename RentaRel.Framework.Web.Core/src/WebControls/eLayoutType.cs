namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Typ komponentu.
	/// </summary>
	public enum eLayoutType
	{
		/// <summary>
		/// Komponent warstwy strony.
		/// </summary>
		BODY = 0,
		/// <summary>
		/// Wewnętrzny komponent.
		/// </summary>
		ELEMENT
	}
}
