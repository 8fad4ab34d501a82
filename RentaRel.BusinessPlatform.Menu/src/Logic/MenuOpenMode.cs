namespace RentaRel.BusinessPlatform.Menu.Logic
{
	using System.ComponentModel;
	using RentaRel.BusinessPlatform.Guts.Utility.Enums;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;

	/// <summary>
	/// The menu open mode.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter<Menu>))]
	[EnumExclude("ReloadPage")]
	public enum MenuOpenMode
	{
		/// <summary>
		/// Open in IFrame
		/// </summary>
		OpenInIFrame = 0,

		/// <summary>
		/// Open by reloading current page
		/// </summary>
		ReloadPage = 1,

		/// <summary>
		/// Open in new window
		/// </summary>
		NewWindow,

		/// <summary>
		/// Open in new tab
		/// </summary>
		NewTab = 3,

		/// <summary>
		/// Open JQuery dialog
		/// </summary>
		JQueryDialog = 4
	}
}
