namespace RentaRel.BusinessPlatform.Menu.DynamicValues
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Linq;
	using RentaRel.Framework;
	using RentaRel.Framework.ComponentModel.Editors;
	using RentaRel.Framework.ComponentModel.TypeConverters;
	using RentaRel.Framework.ComponentModel.LocalizedAttributes;
	using RentaRel.BusinessPlatform.Common.DynamicValues;
	using RentaRel.BusinessPlatform.Common.Validation;
	using RentaRel.BusinessPlatform.Guts.Security.User;
	using RentaRel.BusinessPlatform.Menu.Resources.Lang;

	/// <summary>
	/// The role dynamic value is able to determine if user has one of role in the role attribute if no roles are specified 
	/// the dynamic value always returns true.
	/// </summary>
	[Serializable]
	[LocalizedDisplayName("NaPodstawieRol", typeof(Menu))]
	[DefaultProperty("Roles")]
	public sealed class RoleBasedDynamicValue : DynamicValue<bool>
	{
		public RoleBasedDynamicValue(string[] a_roles)
		{
			this.Roles = a_roles;
		}

		/// <summary>
		/// Used when rebuilding from a parameter dictionary; a missing or non-array "Roles" entry
		/// leaves Roles unset, which means visible to everyone.
		/// </summary>
		private RoleBasedDynamicValue(System.Collections.IDictionary a_hParams)
			: base(a_hParams)
		{
			var roles = a_hParams["Roles"] as string[];

			if (roles != null)
			{
				this.Roles = roles;
			}
		}

		private RoleBasedDynamicValue()
		{
		}

		/// <summary>
		/// Gets or sets the requied roles for this value.
		/// </summary>
		/// <value>
		/// The roles.
		/// </value>
		[LocalizedDisplayName("Role", typeof(Menu))]
		[LocalizedDescription("PozwalaOkreslicListeRol", typeof(Menu))]
		[Browsable(true)]
		[Editor(typeof(RolesEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(RolesConverter))]
		[ArrayNotEmptyValidator(Tag = "Fail")]
		public string[] Roles { get; set; }

		#region Overrides of DynamicValue<bool>

		/// <summary>
		/// returns true if user belongs to this role. If no roles are specified it returns true.
		/// </summary>
		/// <param name="a_context">
		/// The context
		/// </param>
		/// <returns>
		/// True or false
		/// </returns>
		protected override bool GetValueInternal(IDynamicValueContext a_context)
		{
			// No roles configured means no restriction, so the check returns true without looking
			// up the user.
			if (this.Roles == null || this.Roles.Length == 0)
			{
				return true;
			}

			var userInfo = ObjectBuilder.GetInstance<IUserManager>().GetCurrentUserInfo();

			// With roles required but no current user, access is denied.
			if (userInfo == null)
			{
				return false;
			}

			// Matching ignores case using the current culture, so "Admin" matches "admin"; one
			// shared role is enough.
			return this.Roles.Intersect(userInfo.Roles, StringComparer.CurrentCultureIgnoreCase).Any();
		}

		/// <summary>
		/// Returns always false
		/// </summary>
		/// <returns>False</returns>
		public override bool IsNullOrEmpty()
		{
			return false;
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// An empty role list displays as the localized "all" text, matching GetValueInternal
			// returning true.
			return this.Roles == null || this.Roles.Length == 0 ? Menu.Wszystkie : string.Join(", ", this.Roles);
		} 

		#endregion
	}
}
