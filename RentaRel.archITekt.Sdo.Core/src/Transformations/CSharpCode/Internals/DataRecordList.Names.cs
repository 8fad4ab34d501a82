
/*
 * Exposes the DataRecordList class name as a compile-time string constant.
 */
namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
	public static class DataRecordList
	{
		public const string ClassName = "DataRecordList";
	}
}
