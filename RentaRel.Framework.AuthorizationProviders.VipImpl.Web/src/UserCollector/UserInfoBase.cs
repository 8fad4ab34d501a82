/*
 * Base for session users. It implements IPrincipal with an identity fixed at construction and
 * leaves the role check to subclasses.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector
{
	using System;
	using System.Security.Principal;

	/// <summary>
	/// Base class for user referenced information. 
	/// </summary>
	[Serializable]
	public abstract class UserInfoBase : MarshalByRefObject, IPrincipal
	{
		#region Implemented abstract methods.

		/// <inheritdoc/>
		public abstract bool IsInRole(string a_role);
		#endregion

		/// <inheritdoc/>
		public IIdentity Identity
		{
			get; private set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserInfoBase" /> class.
		/// </summary>
		/// <param name="a_user">The user.</param>
		protected UserInfoBase(IIdentity a_user)
		{
			// The identity has a private setter, so it cannot change after construction.
			Identity = a_user;
		}

	}
}
