/*
 * Pairs a MetaDescription with an untyped value.
 */
namespace RentaRel.archITekt.Sdo.Core.Data
{
	public class TransformationDescription
	{
		public MetaDescription Meta { get; set; }

		public object Value { get; set; }
	}
}
