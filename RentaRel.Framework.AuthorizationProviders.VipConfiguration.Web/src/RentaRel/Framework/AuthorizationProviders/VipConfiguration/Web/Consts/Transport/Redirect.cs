/*
 * Holds the handler address VIP.SignOn as a compile-time constant.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.Transport
{
	public sealed class Redirect
	{
		public const string HandlerAddress = "VIP.SignOn";

		private Redirect() { }
    }
}
