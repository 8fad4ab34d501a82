/*
 * Claims-based user that also carries the raw token content. This lets Transporter find the token
 * through ITokenHandler and post it back to the identity provider. The three-argument constructor
 * chains to the full one with null validity bounds, so IsValid is false for such users.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security.Principal;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;

	/// <summary>
	/// Full information about user.
	/// </summary>
	[Serializable]
	public class UserInfoFull : UserInfo, ITokenHandler
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UserInfoFull" /> class.
		/// </summary>
		/// <param name="a_user">The user.</param>
		/// <param name="a_claims">The claims.</param>
		/// <param name="a_tokenContent">Content of the token.</param>
		public UserInfoFull(IIdentity a_user, List<AttributeClaim> a_claims, string a_tokenContent) : this(a_user, null, null, a_tokenContent, a_claims) { this.TokenContent = a_tokenContent; }

		/// <summary>
		/// Initializes a new instance of the <see cref="UserInfoFull" /> class.
		/// </summary>
		/// <param name="a_user">The user.</param>
		/// <param name="a_validFrom">The valid from.</param>
		/// <param name="a_validTo">The valid to.</param>
		/// <param name="a_tokenContent">Content of the token.</param>
		/// <param name="a_claims">The claims.</param>
		public UserInfoFull(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, string a_tokenContent, List<AttributeClaim> a_claims)
			: base(a_user, a_validFrom, a_validTo, a_claims)
		{
			// The token is kept exactly as passed, and null is allowed. Transporter sends it later
			// as SAMLResponse or TokenContent.
			this.TokenContent = a_tokenContent;
		}

		#region ITokenHandler Members

		/// <summary>
		/// Gets content of  the token content.
		/// </summary>
		/// <value>Token content.</value>
		public string TokenContent
		{
			// Set only by the constructors, so the token stays the same for the object's lifetime.
			get; private set;
		}
		#endregion
	}
}
