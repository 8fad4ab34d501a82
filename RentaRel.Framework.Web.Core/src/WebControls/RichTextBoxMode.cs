namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Tryby pracy edytora WYSIWYG.
	/// </summary>
	public enum RichTextBoxMode
	{
		/// <summary>
		/// Edytor widoczny w trybie małym.
		/// </summary>
		Small,
		/// <summary>
		/// Edytor widoczny w trybie standardowym.
		/// </summary>
		Medium,
		/// <summary>
		/// Edytor widoczny w trybie pełnym.
		/// </summary>
		Full,
		/// <summary>
		/// Użytkownik definiuje jakie przyciski mają być widoczne w 
		/// komponencie.
		/// </summary>
		Custom
	}
}
