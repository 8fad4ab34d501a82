/*
 * Names the CurrentUnit attribute key and the field names of the unit it holds, in the same Header
 * and Fields layout as the Account namespace.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.ReaderWriter.Hierarchy
{

	public sealed class Header
	{
		public const string ATTRIBUTE_KEY = "CurrentUnit";
		private Header() { }
	}

	public sealed class Fields
	{
		public const string ID = "Id";
		public const string NAME = "Name";
        public const string PRIMARY_ID = "PrimaryId";
        public const string SECONDARY_ID = "SecondaryId";
		public const string UNIQUE_ID = "UniqueId";

		private Fields() { }
	}
}
