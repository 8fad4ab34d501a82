namespace RentaRel.BusinessPlatform.Menu.Web.Public
{
	/// <summary>
	/// Responsible for access to CMP special pages
	/// </summary>
	public interface ISpecialPagesAccess
	{
		/// <summary>
		/// Returns true if the current user has right to access the given url
		/// </summary>
		bool CheckAccess(string a_url);
	}
}
