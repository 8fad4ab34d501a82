namespace RentaRel.BusinessPlatform.Menu.Configuration
{
	using RentaRel.Framework.Composition.Configuration;
	using RentaRel.BusinessPlatform.ReportDesigner.BusinessLogic;

	/// <summary>
	/// The MenuConfiguration interface.
	/// </summary>
	public interface IMenuConfiguration : IApplicationConfiguration
	{
		/// <summary>
		/// Gets the reports.
		/// </summary>
		CatalogElement[] Reports { get; }

		/// <summary>
		/// Gets the special pages.
		/// </summary>
		SpecialPage[] SpecialPages { get; }
	}
}
