/*
 * Session user built from raw token fields rather than claims. It keeps roles as one
 * comma-separated string, keeps the token for ITokenHandler, and builds an account reader only
 * when account content was given. Validity uses the same strict rule as UserInfo.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector
{
	using System;
	using System.Linq;
	using System.Security.Principal;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Account;
	using RentaRel.Framework.Environment;

	/// <summary>
	/// Raw user information.
	/// </summary>
	[Serializable]
	public class UserInfoRaw : UserInfoBase, ITokenHandler
	{
		/// <summary>
		/// Loaded only when the account content is non-empty, so it can stay null.
		/// </summary>
		private IAccountReader _accountReader;

		/// <summary>
		/// Gets the valid from.
		/// </summary>
		/// <value>The valid from.</value>
		public DateTime? ValidFrom { get; private set; }

		/// <summary>
		/// Gets the valid to.
		/// </summary>
		/// <value>The valid to.</value>
		public DateTime? ValidTo { get; private set; }

		/// <inheritdoc/>
		public string TokenContent { get; private set; }

		/// <summary>
		/// Gets the creation time.
		/// </summary>
		/// <value>The creation time.</value>
		public DateTime CreationTime { get; private set; }

		/// <summary>
		/// Gets the roles.
		/// </summary>
		/// <value>The roles.</value>
		public string Roles { get; private set; }

		/// <inheritdoc/>
		public IAccountReader AccountInfo
		{
			get
			{
				// Returns null when no account content was supplied.
				return _accountReader;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			get
			{
				// True only when both bounds are set and ValidFrom < now < ValidTo, strictly.
				if ((!ValidFrom.HasValue)
						|| (DateTime.Compare(ValidFrom.Value, DateTimeApp.Now) >= 0)
					|| (!ValidTo.HasValue) || (DateTime.Compare(ValidTo.Value, DateTimeApp.Now) <= 0))
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserInfoRaw" /> class.
		/// </summary>
		/// <param name="a_user">The user.</param>
		/// <param name="a_validFrom">The valid from.</param>
		/// <param name="a_validTo">The valid to.</param>
		/// <param name="a_requestedSecurityTokenContent">Content of the requested security token.</param>
		/// <param name="a_roleList">The role list.</param>
		/// <param name="a_accountInfoContent">Content of the account info.</param>
		public UserInfoRaw(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, string a_requestedSecurityTokenContent, string a_roleList, string a_accountInfoContent)
			: base(a_user)
		{
			TokenContent = a_requestedSecurityTokenContent;
			ValidFrom = a_validFrom;
			ValidTo = a_validTo;
			CreationTime = DateTime.UtcNow;
			// Roles are stored unparsed and split on each IsInRole call.
			this.Roles = a_roleList;
			// Null or empty content skips loading the reader.
			if (a_accountInfoContent != null && a_accountInfoContent.Length > 0)
			{
				Loader.LoadAccountReader(out _accountReader);
				// The content is split on ',' with no trimming, and the resulting values are
				// passed to Init.
				_accountReader.Init(a_accountInfoContent.Split(',').AsEnumerable());
			}
		}

		/// <inheritdoc/>
		public override bool IsInRole(string a_role)
		{
			// With no role list, every role check returns false.
			if (Roles == null)
			{
				return false;
			}
			// The match is exact and nothing is trimmed. "Admin, User" splits into "Admin" and "
			// User", so IsInRole("User") is false.
			return (Roles.Split(',').Contains(a_role));
		}
	}
}
