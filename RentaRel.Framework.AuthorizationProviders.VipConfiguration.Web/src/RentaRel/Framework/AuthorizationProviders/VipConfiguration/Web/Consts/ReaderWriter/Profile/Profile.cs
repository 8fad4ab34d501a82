/*
 * Names the CurrentProfile attribute key and its single field name, Id, in the Header/Fields
 * layout.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.ReaderWriter.Profile
{
	public sealed class Header
	{
		public const string ATTRIBUTE_KEY = "CurrentProfile";
		private Header() { }
	}

	public sealed class Fields
	{
		public const string ID = "Id";
		private Fields() { }
	}
}
