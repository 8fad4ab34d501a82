namespace RentaRel.BusinessPlatform.Menu.Contracts
{
	using RentaRel.VersionServer;

	/// <summary>
	/// The RigthsConfigableUrlData interface - Implemented by UrlDatas that can have right.
	/// </summary>
	public interface IRightsConfigurableUrlData
	{
		/// <summary>
		/// Gets the right.
		/// </summary>
		VersionId Right { get; }
	}
}
