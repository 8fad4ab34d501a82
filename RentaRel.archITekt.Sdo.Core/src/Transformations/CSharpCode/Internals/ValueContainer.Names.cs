/*
 * Holds the ValueContainer class name and its member names as constant strings for reference by
 * name.
 */
namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
	internal static class ValueContainer
	{
		public const string ClassName = "ValueContainer";
		public const string IsSet = "IsSet";
		public const string Value = "Value";
		public const string SetAndGet = "SetAndGet";
	}

}
