namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Helper mode
	/// </summary>
	public enum eHelperType
	{
		/// <summary>
		/// The helper will be the original element dragged.
		/// </summary>
		Original = 0,
		/// <summary>
		/// The helper will be a clone of the original element dragged
		/// </summary>
		Clone
	}
}
