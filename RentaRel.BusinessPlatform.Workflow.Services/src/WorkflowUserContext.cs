using System;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Workflow.Services
{
	/// <summary>
	/// Scoped authentication context for internal utilities only.
	/// </summary>
	internal sealed class WorkflowUserContext : IDisposable
	{
		#region Constructors and destructor

		/// <summary>
		/// Initializes a new instance of the WorkflowUserContext class.
		/// </summary>
		/// <param name="a_currentUserId">Current user id</param>
		public WorkflowUserContext(string a_currentUserId)
		{
			// A null or empty id clears the user info rather than setting an anonymous user.
			IUserManager userManager = ObjectBuilder.GetInstance<IUserManager>();

			if (string.IsNullOrEmpty(a_currentUserId))
				userManager.EstablishUserInfo(null);
			else
				userManager.EstablishUserInfo(new UserInfo {ID = a_currentUserId});
		}
		#endregion

		#region Implementation of interface IDisposable

		/// <see cref="System.IDisposable.Dispose()"/>
		public void Dispose()
		{
			// Dispose always clears the user info and does not restore any user that was set
			// before. Nesting this context leaves no user once the inner one ends.
			ObjectBuilder.GetInstance<IUserManager>().EstablishUserInfo(null);
		}
		#endregion
	}
}
