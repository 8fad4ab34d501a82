/*
 * Builds the schema view that a mapping is evaluated against. The constructor finds the inner
 * record inside the outer record and builds a resolver for the inner input path. PrepareForEval
 * works on a CloneInNewSchema result of the root, not on the root itself. It renames existing
 * elements that would clash with pending rename or add-element operations by appending an
 * underscore and a new Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings {

	class MappedInputSchema {
		private readonly PathResolver _innerInputPathResolver;

		public RecordSpec OuterSchema { get; }
		public RecordSpec InnerSchema { get; }

		public MappedInputSchema(RecordSpec outerSchema, SchemaPath innerRootPath, SchemaPath innerInputPath) {
			OuterSchema = outerSchema;
			InnerSchema = outerSchema.ResolveRecord(innerRootPath);

			// InnerSchema must already be assigned here, because the resolver is built inside
			// WithPinnedRecord on the pinned inner record.
			_innerInputPathResolver = WithPinnedRecord(i => new PathResolver(i, innerInputPath));
		}

		public void Seal() {
			InnerSchema.Seal();
			OuterSchema.Seal();
		}

		/// <summary>
		/// The pin is disposed as soon as action returns, so the result is computed while the
		/// record is pinned.
		/// </summary>
		public T WithPinnedRecord<T>(System.Func<RecordSpec, T> action) {
			using(var pinned = InnerSchema.Pin())
				return action(pinned);
		}

		public DataRecord ResolveInnerInput(DataRecord innerRootRecord) => 
			_innerInputPathResolver.ResolveRecord(innerRootRecord, null);

		public static RecordSpec PrepareForEval(RecordSpec rootRecord, IReadOnlyList<SimpleSchemaOperation> operations) {
			var outerRootCopy = rootRecord.CloneInNewSchema();

			var renames = operations.OfType<CloneRenameSelectOperation>().ToList();
			var elementAdditions = operations.OfType<AddSchemaElementOperation>();

			FixRenameConflicts(renames, outerRootCopy);
			FixAddElementConflicts(elementAdditions, outerRootCopy);

			return outerRootCopy;
		}

		static void FixAddElementConflicts(IEnumerable<AddSchemaElementOperation> operations, RecordSpec record) {
			var conflicts = new List<BaseSchemaObject>();

			foreach(var rename in operations) {
				// TryResolveElement lets an addition under a missing parent pass without a
				// conflict check.
				var existingElement = record.TryResolveElement(rename.SchemaPath);

				var existingElementChild = existingElement?.Children()
					.FirstOrDefault(i => i.Name == rename.ObjectToAdd.Name);

				if (existingElementChild != null)
					conflicts.Add(existingElementChild);
			}

			// A single Guid is used for each call. Conflicts are renamed only after every lookup
			// has run, so the lookups see the original names.
			var randomSuffix = Guid.NewGuid().ToString();

			foreach(var conflicted in conflicts)
				conflicted.Name = conflicted.Name + "_" + randomSuffix;
		}

		/// <summary>
		/// Each rename is applied for a trial. If the new name already exists under the parent, the
		/// rename is skipped and that sibling is recorded. The applied renames are then undone in
		/// reverse order, so each path resolves as it did when its rename was applied. In the end
		/// only the clashing siblings keep new names. For example, renaming a to b when b exists
		/// leaves a unchanged and makes b into b_&lt;guid&gt;.
		/// </summary>
		static void FixRenameConflicts(IReadOnlyList<CloneRenameSelectOperation> operations, RecordSpec record) {
			var conflicts = new List<BaseSchemaObject>();
			var notApplied = new HashSet<CloneRenameSelectOperation>();

			foreach(var rename in operations) {
				var element = record.ResolveElement(rename.SchemaPath);
				var parent = element.ParentRecord ??
					throw new InvalidOperationException("Root record can not be renamed.");

				var existingElement = parent.DirectChildOrNull(rename.NewName);
				if (existingElement != null) {
					conflicts.Add(existingElement);
					notApplied.Add(rename);
				}
				else
					element.Name = rename.NewName;
			}

			foreach(var rename in operations
				.Where(i => !notApplied.Contains(i))
				.Reverse()
			) record
				.ResolveElement(rename.SchemaPath.ReplaceLast(rename.NewName))
				.Name = rename.SchemaPath.LastName;

			var randomSuffix = Guid.NewGuid().ToString();

			foreach(var conflicted in conflicts)
				conflicted.Name = conflicted.Name + "_" + randomSuffix;
		}

	}

}
