/*
 * Stores the signed-in user in the ASP.NET session under USER_INFO, which Logout later clears.
 * Each overload builds one kind of user object. Claim sets become AttributeClaim lists and are
 * stored as UserInfo or UserInfoFull after Init loads their readers. Raw token fields are stored
 * as UserInfoRaw. Any later save replaces the earlier user.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Security.Principal;
	using System.Web.SessionState;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;
	using RentaRel.Framework.Environment;

	/// <summary>
	/// Store user information in current session.
	/// </summary>
	public class SessionUserCollector : IUserCollector
	{
		/// <summary>
		/// The session given to the constructor. Every save writes into it, so it must be non-null.
		/// </summary>
		private HttpSessionState m_session;

		/// <summary>
		/// Gets the session.
		/// </summary>
		/// <value>The session.</value>
		public HttpSessionState Session
		{
			get
			{
				return m_session;
			}
			private set
			{
				m_session = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SessionUserCollector"/> class.
		/// </summary>
		/// <param name="a_session">The session.</param>
		public SessionUserCollector(HttpSessionState a_session)
		{
			Session = a_session;
		}
		#region IUserCollector Members

		/// <summary>
		/// Saves the user.
		/// </summary>
		/// <param name="a_user">The user.</param>
		/// <param name="a_claimsFromToken">The claims.</param>
		public void SaveUser(IIdentity a_user, NameValueCollection a_claimsFromToken)
		{
			List<AttributeClaim> claimsList = new List<AttributeClaim>();

			// NameValueCollection joins several values for one key with commas, and splitting on
			// ',' turns them back into a list. For example, "Admin,User" becomes ["Admin",
			// "User"]. A key whose value is null makes Split throw.
			foreach (var key in a_claimsFromToken.AllKeys)
			{
				claimsList.Add(new AttributeClaim(key, a_claimsFromToken[key].Split(',').AsEnumerable()));
			}
			UserInfo _user = new UserInfo(a_user, claimsList);
			// Init must run before the user is stored, since IsInRole and the reader properties
			// use the readers it loads.
			_user.Init();
			// HttpSessionState.Add overwrites an existing USER_INFO entry, so saving again
			// replaces the previous user.
			Session.Add("USER_INFO", _user);
		}

		/// <summary>
		/// Saves the user.
		/// </summary>
		/// <param name="a_user">The user.</param>
		/// <param name="a_validFrom">The valid from.</param>
		/// <param name="a_validTo">The valid to.</param>
		/// <param name="a_requestedSecurityTokenContent">Content of the requested security token.</param>
		/// <param name="a_roleList">The role list.</param>
		/// <param name="a_accountInfoContent">Content of the account info.</param>
		public void SaveUser(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, string a_requestedSecurityTokenContent, string a_roleList, string a_accountInfoContent)
		{
			// UserInfoRaw needs no Init call; its constructor loads its own account reader.
			Session.Add("USER_INFO", new UserInfoRaw(a_user, a_validFrom, a_validTo, a_requestedSecurityTokenContent, a_roleList, a_accountInfoContent));
		}
		/// <inheritdoc/>
		public void SaveUser(IIdentity a_user, NameValueCollection a_claimsFromToken, string a_tokenContent)
		{
			List<AttributeClaim> claimsList = new List<AttributeClaim>();

			foreach (var key in a_claimsFromToken.AllKeys)
			{
				claimsList.Add(new AttributeClaim(key, a_claimsFromToken[key].Split(',').AsEnumerable()));
			}
			// UserInfoFull carries the token, so Transporter can later find it through
			// ITokenHandler. Validity bounds are null here, so IsValid is always false for this
			// user.
			var _user = new UserInfoFull(a_user, claimsList, a_tokenContent);
			_user.Init();
			Session.Add("USER_INFO", _user);
		}
		/// <inheritdoc/>
		public void SaveUser(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, NameValueCollection a_claims, string a_tokenContent)
		{
			List<AttributeClaim> claimsList = new List<AttributeClaim>();

			foreach (var key in a_claims.AllKeys)
			{
				claimsList.Add(new AttributeClaim(key, a_claims[key].Split(',').AsEnumerable()));
			}
			// The only claim-based overload that sets validity bounds, so IsValid can be true only
			// for users saved this way.
			var _user = new UserInfoFull(a_user, a_validFrom, a_validTo, a_tokenContent, claimsList);
			_user.Init();
			Session.Add("USER_INFO", _user);
		}
		#endregion
	}
}
