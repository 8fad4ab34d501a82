namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Typ wyrówanania tekstu wewnątrz kontrolki <see cref="ITextBox"/>.
	/// </summary>
	public enum TextAlignHorizontal
	{
		/// <summary>
		/// Wyrównanie tekstu do lewej.
		/// </summary>
		Left,
		/// <summary>
		/// Wyrównanie tekstu do prawej.
		/// </summary>
		Right,
		/// <summary>
		/// Wyrównanie tekstu do środka.
		/// </summary>
		Center
	}
}
