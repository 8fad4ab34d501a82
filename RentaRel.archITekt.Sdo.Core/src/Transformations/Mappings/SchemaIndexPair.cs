/*
 * Holds a source and a target field index, as produced by FindFieldsToCopy for copying one field's
 * value to another.
 */
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings
{
	internal class SchemaIndexPair
	{
		public SchemaIndexPair() { }

		public SchemaIndexPair(int sourceIndex, int targetIndex)
		{
			SourceIndex = sourceIndex;
			TargetIndex = targetIndex;
		}

		public int SourceIndex { get; set; }

		public int TargetIndex { get; set; }
	}
}
