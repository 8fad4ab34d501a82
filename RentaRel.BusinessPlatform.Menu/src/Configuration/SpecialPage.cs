namespace RentaRel.BusinessPlatform.Menu.Configuration
{
	/// <summary>
	/// the special page data.
	/// </summary>
	public class SpecialPage
	{
		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		public string Identifier { get; set; }
	}
}
