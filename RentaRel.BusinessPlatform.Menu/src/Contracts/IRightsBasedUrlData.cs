namespace RentaRel.BusinessPlatform.Menu.Contracts
{
	using RentaRel.VersionServer;

	/// <summary>
	/// The RightsBasedUrlData interface.
	/// </summary>
	public interface IRightsBasedUrlData
	{
		/// <summary>
		/// Gets the rights configurable version id.
		/// </summary>
		VersionId RightsConfigurableVersionId { get; }
	}
}
