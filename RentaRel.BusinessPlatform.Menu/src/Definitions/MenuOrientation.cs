namespace RentaRel.BusinessPlatform.Menu.Definitions
{
	using System.ComponentModel;
	using RentaRel.BusinessPlatform.Guts.Utility.Enums;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;

	/// <summary>
	/// Orientation.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter<Menu>))]
	public enum MenuOrientation
	{
		/// <summary>
		/// Horizontal orientation.
		/// </summary>
		Horizontal,

		/// <summary>
		/// Vertical orientation.
		/// </summary>
		Vertical
	}
}
