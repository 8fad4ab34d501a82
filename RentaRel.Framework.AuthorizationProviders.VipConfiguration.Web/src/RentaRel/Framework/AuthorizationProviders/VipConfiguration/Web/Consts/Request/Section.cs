/*
 * Names the Request element and its certPath and certPwd attributes, matching
 * IPConfiguration.RequestElement.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.Request
{
	internal class Section
	{
		public const string NAME = "Request";
		public const string CERTIFICATE_PATH_ATTRIBUTE = "certPath";
		public const string CERTIFICATE_PASSWORD_ATTRIBUTE = "certPwd";
		private Section() { }
	}
}
