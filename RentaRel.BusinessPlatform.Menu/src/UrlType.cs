namespace RentaRel.BusinessPlatform.Menu
{
	using RentaRel.Framework.ComponentModel.LocalizedAttributes;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;

	/// <summary>
	/// Available url types.
	/// </summary>
	public enum UrlType
	{
		/// <summary>
		/// The address is customizable - users might specify arbitrary address.
		/// </summary>
		[LocalizedDescription("WlasnyAdres", typeof(Menu))]
		Custom = 0,

		/// <summary>
		/// The address points to list.
		/// </summary>
		[LocalizedDescription("Lista", typeof(Menu))]
		List,

		/// <summary>
		/// The address points to form.
		/// </summary>
		[LocalizedDescription("Formularz", typeof(Menu))]
		Form,

		/// <summary>
		/// The address points to process.
		/// </summary>
		[LocalizedDescription("Proces", typeof(Menu))]
		Process,

		/// <summary>
		/// The special page.
		/// </summary>
		[LocalizedDescription("StronaSpecjalna", typeof(Menu))]
		SpecialPage,

		/// <summary>
		/// The report.
		/// </summary>
		[LocalizedDescription("Raport", typeof(Menu))]
		Report,

		/// <summary>
		/// Not address defined.
		/// </summary>
		[LocalizedDescription("Brak", typeof(Menu))]
		Empty,

		/// <summary>
		/// The dynamic.
		/// </summary>
		[LocalizedDescription("Dynamiczny", typeof(Menu))]
		Dynamic,

		/// <summary>
		/// The list with preview.
		/// </summary>
		[LocalizedDescription("ListaZPodgladem", typeof(Menu))]
		ListWithPreview,

		/// <summary>
		/// Unknown type
		/// </summary>
		[LocalizedDescription("WlasnyAdres", typeof(Menu))]
		Unknown,

		/// <summary>
		/// The micro process type
		/// </summary>
		[LocalizedDescription("MicroProcess", typeof(Menu))]
		MicroProcess
	}
}
