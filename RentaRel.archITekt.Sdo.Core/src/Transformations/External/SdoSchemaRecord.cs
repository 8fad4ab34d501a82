/*
 * Wraps a RecordSpec as an ISdoSchemaRecord and builds the whole wrapper tree at construction:
 * child records recurse into SdoSchemaRecord and fields become SdoSchemaField.
 */
using System;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.DataSpaces;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.External
{
	public class SdoSchemaRecord : ISdoSchemaRecord
	{
		private readonly RecordSpec _recordSpec;

		public string Name => _recordSpec.Name;
		public bool Mandatory => _recordSpec.Mandatory;
		public bool Multiple => _recordSpec.Multiple;
		public bool IsInternal => _recordSpec.IsErrorBso;
		public int Idx => _recordSpec.Idx;

		public ISdoSchemaCollection<ISdoSchemaRecord> ChildRecords { get; }

		public ISdoSchemaCollection<ISdoSchemaField> Fields { get; }

		public SdoSchemaRecord(RecordSpec recordSpec)
		{
			_recordSpec = recordSpec ?? throw new ArgumentNullException(nameof(recordSpec));
			// These lists are snapshots, so children or fields added to the spec later are not
			// seen. Scalar properties still read the spec live.
			ChildRecords = new SdoSchemaCollection<ISdoSchemaRecord>(recordSpec.ChildRecords.Select(r => (ISdoSchemaRecord)new SdoSchemaRecord(r)).ToList());
			Fields = new SdoSchemaCollection<ISdoSchemaField>(recordSpec.Fields.Select(f => (ISdoSchemaField)new SdoSchemaField(f)).ToList());
		}

		public ISdoSchemaPath PathFromRoot()
		{
			return new SdoSchemaPath(_recordSpec.PathFromRoot());
		}
	}
}
