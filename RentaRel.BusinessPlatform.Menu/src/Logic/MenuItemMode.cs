namespace RentaRel.BusinessPlatform.Menu.Logic
{
	using System.ComponentModel;
	using RentaRel.BusinessPlatform.Guts.Utility.Enums;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;

	/// <summary>
	/// The menu item mode.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter<Menu>))]
	public enum MenuItemMode
	{
		/// <summary>
		/// The hyperlink.
		/// </summary>
		Url = 0, 

		/// <summary>
		/// The JavaScript command.
		/// </summary>
		JavaScript
	}
}
