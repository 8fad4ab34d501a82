/*
 * Groups the names used for assertions, attributes, conditions, request tokens and user-info
 * documents, one static class per part. The fields are static readonly rather than const, so their
 * values are read at run time instead of being copied into each caller when it is built.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.SAMLToken
{
	public static class Assertion
	{
		public static readonly string AssertionSectionName = "Assertion";
        public static readonly string IssuerName = "Issuer";
        public static readonly string IssuerDate = "IssueInstant";
    }

	public static class Attribute
	{
		public static readonly string AttributeSectionName = "Attribute";
        public static readonly string AttributeName = "AttributeName";
        public static readonly string AttributeValue = "AttributeValue";
    }

	public static class Conditions
	{
		public static readonly string ConditionsSectionName = "Conditions";
		/// <summary>
		/// ValidFrom and ValidTo map to the SAML NotBefore and NotOnOrAfter names; the second bound
		/// is exclusive, so a token is valid only strictly before it.
		/// </summary>
		public static readonly string ValidFrom = "NotBefore";
        public static readonly string ValidTo = "NotOnOrAfter";
    }

	public static class RequestToken
	{
		public static readonly string IssuedBy = "AppUrl";
        public static readonly string RelayState = "RelayState";
        public static readonly string RequestTokenRootNode = "RequestToken";
    }

	public static class UserInfo
	{
		public static readonly string UserInfoRootNode = "UserInfo";
        public static readonly string UserName = "UserName";
        public static readonly string ClaimsNode = "Claims";
        public static readonly string ClaimNode = "Claim";
        public static readonly string ClaimKey = "Key";
        public static readonly string ClaimValue = "Value";
    }
}
