/*
 * Splits output mapping operations. Clone-rename-select operations become index-based field
 * copies, and every other operation except schema add and delete is kept for runtime.
 */
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings
{
	internal static class OutputOperations
	{
		public static IEnumerable<SimpleSchemaOperation> FindRuntimeOperations(IReadOnlyList<SimpleSchemaOperation> operations)
		{
			return operations.Where(i => !(i is CloneRenameSelectOperation) && !(i is AddSchemaElementOperation) && !(i is DeleteSchemaElementOperation)).ToList();
		}

		public static IEnumerable<SchemaIndexPair> FindFieldsToCopy(RecordSpec outputRecord, IReadOnlyList<SimpleSchemaOperation> operations)
		{
			// Both names are looked up in the output record, so renaming field a to b yields a
			// pair of a's and b's indexes.
			return operations.OfType<CloneRenameSelectOperation>().Select(i => new SchemaIndexPair(outputRecord.Fields[i.SchemaPath.LastName].Idx, outputRecord.Fields[i.NewName].Idx)).ToList();
		}
	}
}
