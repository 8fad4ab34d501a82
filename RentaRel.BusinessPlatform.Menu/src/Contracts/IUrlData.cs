namespace RentaRel.BusinessPlatform.Menu.Contracts
{
	using RentaRel.VersionServer;

	/// <summary>
	/// Object that is containing data that is used to generate the url.
	/// </summary>
	public interface IUrlData
	{
		/// <summary>
		/// Gets url type.
		/// </summary>
		UrlType UrlType { get; }

		/// <summary>
		/// Gets the version ids.
		/// </summary>
		VersionId[] VersionIds { get; }

		/// <summary>
		/// Gets the url for current data.
		/// </summary>
		/// <returns>Url.</returns>
		string GetUrl();

		/// <summary>
		/// Gets the data containing in url given in arg.
		/// </summary>
		/// <param name="strUrl">Url that corresponds to object we are looking for.</param>
		/// <returns>The data for url.</returns>
		IUrlData GetDataFromUrl(string strUrl);
	}
}
