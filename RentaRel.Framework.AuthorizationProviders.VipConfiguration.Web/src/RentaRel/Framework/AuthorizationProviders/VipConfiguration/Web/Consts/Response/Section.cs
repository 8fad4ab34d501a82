/*
 * Names the Response element and its certPath attribute, as read by
 * IPConfiguration.ResponseElement.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.Response
{
	internal class Section
	{
		public const string NAME = "Response";
		public const string CERTIFICATE_PATH_ATTRIBUTE = "certPath";
		private Section() { }
	}
}
