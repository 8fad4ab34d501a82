/*
 * Looks up a path in a named data space's schema and reports what sits there. It shows whether the
 * item is a record or a scalar field, whether it lies under the aggregate root, and which
 * aggregate defined it. An unknown space, empty path or missing item gives null.
 */
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
	public class DataSpaceAnalyzer
	{
		readonly SdoSpaceCatalog _catalog;

		public DataSpaceAnalyzer(SdoSpaceCatalog catalog)
		{
			_catalog = catalog;
		}

		public DataSpaceItemInfo DescribePathOrNull(string dataSpaceName, string path)
		{
			var schema = _catalog.Get(dataSpaceName)?.LoadSchema();
			if (schema == null)
			{
				return null;
			}

			var item = FindItem(schema.RootRecord, path);
			if (item == null)
			{
				return null;
			}

			// IsAggregate holds when the item's second name in NamesPath is
			// AggregatePath.RootPathName. DefiningAggregate comes from the ASdoInfo annotation's
			// ParentId.
			return new DataSpaceItemInfo
			{
				IsAggregate = item.NamesPath.Skip(1).FirstOrDefault() == AggregatePath.RootPathName,
				DefiningAggregate = item.GetAnnotation<ASdoInfo>()?.ParentId,
				IsRecord = item is RecordSpec,
				IsScalar = item is FieldSpec
			};
		}

		private static BaseSchemaObject FindItem(RecordSpec root, string path)
		{
			// For parts ["A","B","c"], it descends into records A and B, then looks for a child
			// named "c" of any kind.
			var parts = AggregatePath.SplitPath(path).ToList();

			var current = root;
			for (var i = 0; i < parts.Count - 1; i++)
			{
				// A null from ChildRecords for a missing name ends the search with null.
				current = current.ChildRecords[parts[i]];
				if (current == null)
				{
					return null;
				}
			}

			// An empty path skips the loop and returns null before Last() would run.
			if (parts.Count == 0)
			{
				return null;
			}

			var name = parts.Last();
			return current.Children().FirstOrDefault(i => i.Name == name);
		}
	}

	public class DataSpaceItemInfo
	{
		public bool IsAggregate { get; set; }

		public bool IsRecord { get; set; }

		public bool IsScalar { get; set; }
		public AggregateGlobalId? DefiningAggregate { get; set; }
	}
}
