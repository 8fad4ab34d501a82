/*
 * Names the Readers element and its four child elements, matching the ConfigurationProperty names
 * that IPConfiguration.ReadersElement reads.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.Reader
{
	internal class Section
	{
		public const string NAME = "Readers";
		public const string ROLE_SECTION = "Role";
		public const string USER_ACCOUNT_SECTION = "UserAccount";
		public const string HIERARCHY_SECTION = "Hierarchy";
		public const string PROFILE_SECTION = "Profile";
		private Section() { }
	}
}
