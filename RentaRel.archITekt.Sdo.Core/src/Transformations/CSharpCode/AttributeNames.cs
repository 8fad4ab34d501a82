/*
 * Holds attribute type names as strings: the three SchemaPathAttribute names are read by
 * reflection so they follow that type, and the other two are fixed literals.
 */
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
	internal static class AttributeNames
	{
		public static readonly string SchemaPathName = typeof(SchemaPathAttribute).Name;
		public static readonly string SchemaPathNamespace = typeof(SchemaPathAttribute).Namespace;
		public static readonly string SchemaPathFullName = typeof(SchemaPathAttribute).FullName;
		public static readonly string DependsOn = "DependsOnAttribute";
		public static readonly string CanBenNull = "CanBeNullAttribute";
	}
}
