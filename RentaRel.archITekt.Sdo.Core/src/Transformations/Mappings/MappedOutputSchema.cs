/*
 * Adds the inner aggregate's outputs as fields on a CloneInNewSchema result of the output record.
 * Any same-named field already there is moved aside with a Guid suffix, and each move is reported
 * as a SourceTargetPair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings {

	class RecordMappings {
		public RecordSpec Record { get; set; }
		public IReadOnlyList<SourceTargetPair> Renames { get; set; }
	}

	public class SourceTargetPair {
		public SourceTargetPair(string source, string target) {
			Source = source;
			Target = target;
		}

		public string Source { get; }
		public string Target { get; }
	}

	class MappedOutputSchema {

		public static RecordMappings AppendInnerOutputs(RecordSpec outputRecord, IAggregateData innerAggregate) {
			var randomSuffix = Guid.NewGuid().ToString();

			var outputRecordCopy = outputRecord.CloneInNewSchema();

			foreach(var output in innerAggregate.Outputs) {
				// On a clash, the Guid is appended with no separator. For example, Total becomes
				// Total<guid> and the new Total is added. Renames then gets a pair whose Target is
				// Total<guid> and whose Source comes from SubstringFromEnd with the Guid length.
				var existing = outputRecordCopy.Fields[output.Name];
				if (existing != null)
					existing.Name = existing.Name + randomSuffix;

				outputRecordCopy.Fields.Add(output.ToField(innerAggregate.GlobalUniqueId));
			}

			return new RecordMappings {
				Record = outputRecordCopy,

				Renames = outputRecordCopy.Fields
					.Where(i => i.Name.EndsWith(randomSuffix))
					.Select(i => new SourceTargetPair(i.Name.SubstringFromEnd(randomSuffix.Length), i.Name))
					.ToList()
			};
		}		

	}

}
