/*
 * Session user built from claims. Each claim is a key with a list of string values. Init loads
 * role, account, unit and profile readers through Loader. Those readers turn the AccountInfo,
 * CurrentUnit and CurrentProfile claims into objects on demand, and the role reader judges the
 * Roles claim in IsInRole. The object is marked Serializable so it can be kept in the session.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Security.Principal;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Account;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Profile;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Units;
	using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Roles;
	using RentaRel.Framework.Environment;

	/// <summary>
	/// Represent actual user information.
	/// </summary>
	[Serializable]
	public class UserInfo : UserInfoBase
	{
		#region Private data members

		/// <summary>
		/// The four readers stay null until Init runs. Using IsInRole or the reader properties
		/// before that throws NullReferenceException.
		/// </summary>
		private IRoleReader _roleService;
		private IAccountReader _accountReader;
		private IUnitReader _unitReader;
		private IProfileReader _profileReader;
		/// <summary>
		/// The same list the constructor received. Claims wraps it read-only but does not copy it.
		/// </summary>
		private List<AttributeClaim> m_claims;

		#endregion

		#region Properties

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

		/// <summary>
		/// Gets the creation time.
		/// </summary>
		/// <value>The creation time.</value>
		public DateTime CreationTime { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			get
			{
				// Valid only when both bounds are set and ValidFrom < now < ValidTo, strictly.
				// With a missing bound, or when now equals either bound, the user is invalid.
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
		/// Gets the claims.
		/// </summary>
		/// <value>The claims.</value>
		public ReadOnlyCollection<AttributeClaim> Claims
		{
			get
			{
				return m_claims.AsReadOnly();
			}
		}
		/// <inheritdoc/>
		public IAccountReader AccountInfo
		{
			get
			{
				// The account reader is filled once, the first time it has no Name. If the claim
				// is absent, the empty reader is returned and the lookup is tried again on the
				// next access.
				if (string.IsNullOrEmpty(_accountReader.Name))
				{
					var claim = m_claims.Find((x) => { return (x.Key == "AccountInfo"); });
					if (claim == null)
					{
						return _accountReader;
					}
					_accountReader.Init(claim.Values);
				}
				return _accountReader;
			}
		}
		/// <inheritdoc/>
		public IProfileReader ProfileInfo
		{
			get
			{
				// The profile reader, unlike the account and unit readers, is filled again from
				// the claim on every access.
				var claim = m_claims.Find((x) => { return (x.Key == "CurrentProfile"); });
				if (claim == null)
				{
					return _profileReader;
				}
				_profileReader.Init(claim.Values);
				return _profileReader;
			}
		}
		/// <inheritdoc/>
		public IUnitReader UnitInfo
		{

			get
			{
				// Same lazy pattern as AccountInfo: filled once from CurrentUnit when Name is
				// empty, and tried again later if the claim is missing.
				if (string.IsNullOrEmpty(_unitReader.Name))
				{
					var claim = m_claims.Find((x) => { return (x.Key == "CurrentUnit"); });
					if (claim == null)
					{
						return _unitReader;
					}
					_unitReader.Init(claim.Values);
				}
				return _unitReader;
			}
		}
		/// <inheritdoc/>
		public IEnumerable<string> Roles
		{
			get
			{
				var claim = m_claims.Find((x) => { return (x.Key == "Roles"); });
				if (claim == null)
				{
					// With no Roles claim this returns one empty string, not an empty sequence, so
					// callers see one role named "".
					return new string[] { "" };
				}
				return claim.Values;
			}
		}
		#endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="UserInfo"/> class.
		/// </summary>
		/// <param name="a_user">The user.</param>
		/// <param name="a_claims">The claims.</param>
		public UserInfo(IIdentity a_user, List<AttributeClaim> a_claims)
			: this(a_user, null, null, a_claims)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserInfo" /> class.
		/// </summary>
		/// <param name="a_user">The user.</param>
		/// <param name="a_validFrom">The valid from.</param>
		/// <param name="a_validTo">The valid to.</param>
		/// <param name="a_claims">The claims.</param>
		public UserInfo(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, List<AttributeClaim> a_claims)
			: base(a_user)
		{
			// ValidFrom and ValidTo stay null when the two-argument constructor is used.
			// CreationTime is taken in UTC.
			m_claims = a_claims;
			ValidFrom = a_validFrom;
			ValidTo = a_validTo;
			CreationTime = DateTime.UtcNow;
		}

		#region IPrincipal Members

		/// <inheritdoc/>
		public override bool IsInRole(string a_role)
		{
			// With no Roles claim this returns false without asking the role reader. Otherwise the
			// loaded role reader decides.
			var claim = m_claims.Find((x) => { return (x.Key == "Roles"); });
			if (claim == null)
			{ return false; }

			return _roleService.IsInRole(a_role, claim.Values);
		}

		#endregion

		/// <summary>
		/// Loads the readers through out parameters. It must be called once after construction and
		/// before the user is used; SessionUserCollector does this before saving.
		/// </summary>
		public void Init()
		{
			Loader.LoadRoleReader(out _roleService);
			Loader.LoadAccountReader(out _accountReader);
			Loader.LoadUnitReader(out _unitReader);
			Loader.LoadProfileReader(out _profileReader);
		}
	}
}
