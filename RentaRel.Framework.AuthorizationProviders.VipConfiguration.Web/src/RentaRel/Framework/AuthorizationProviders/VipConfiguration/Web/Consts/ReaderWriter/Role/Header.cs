/*
 * Holds only the Roles attribute key; this namespace has no Fields class.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.ReaderWriter.Role
{

	public sealed class Header
	{
		public const string ATTRIBUTE_KEY = "Roles";
		private Header() { }
	}
}
