namespace RentaRel.BusinessPlatform.Menu.Contracts
{
	using System.Collections;
	using RentaRel.BusinessPlatform.Guts.Security.User;

	/// <summary>
	/// The AppInfoProvider interface.
	/// </summary>
	/// <remarks>
	/// Deprecated - <see cref="IUserInfo"/>
	/// </remarks>
	public interface IAppInfoProvider
	{
		/// <summary>
		/// Gets the user roles.
		/// </summary>
		/// <param name="context">
		/// The context.
		/// </param>
		/// <returns>
		/// The list of user roles.
		/// </returns>
		IList GetUserRoles(object context);
	}
}
