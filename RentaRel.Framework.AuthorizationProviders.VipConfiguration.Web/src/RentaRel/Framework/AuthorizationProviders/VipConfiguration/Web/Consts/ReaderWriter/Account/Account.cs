/*
 * Defines the key under which account data is kept (Header.ATTRIBUTE_KEY) and the field names
 * inside it, with one set for person accounts and one for system accounts. Each ReaderWriter
 * namespace declares its own Header and Fields, so code using more than one must qualify them by
 * namespace.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.ReaderWriter.Account
{
	public sealed class Header
	{
		public const string ATTRIBUTE_KEY = "AccountInfo";

		private Header() { }
	}

	public sealed class Fields
	{
		public const string ID = "Id";
		public const string NAME = "Name";
		public const string CITY = "City";
		public const string FIRST_NAME = "FirstName";
        public const string SURNAME = "Surname";
		public const string STREET = "Street";
        public const string STREET_NO = "StreetNo";
		public const string ZIP_CODE = "ZipCode";
        public const string PRIMARY_ID = "PrimaryId";
        public const string SECONDARY_ID = "SecondaryId";
		/// <summary>
		/// The constant names and their values are spelled differently; the value is the key
		/// actually matched, so renaming a constant leaves the key unchanged.
		/// </summary>
		public const string LAST_SUCCESS_LOGING_DATE = "LastSuccessLoggingDate";
		public const string LAST_FAILURE_LOGING_DATE = "LastFailureLoggingDate";
		public const string PASSWORD_EXPIRATION_DATE = "PasswordExpirationDate";

		private Fields() { }
	}
	
	public sealed class SystemAccountFields
	{
		public const string ID = "Id";
		public const string NAME = "Name";
		public const string SYSTEM_NAME = "SystemName";
        public const string CONTACT_FIRST_NAME = "ContactFirstName";
        public const string CONTACT_SURNAME = "ContactSurname";
        public const string CONTACT_FULL_NAME = "ContactFullName";
        public const string CONTACT_EMAIL = "ContactEmail";
        public const string CONTACT_PHONE_NUMBER = "ContactPhoneNumber";

		private SystemAccountFields() { }
	}
}
