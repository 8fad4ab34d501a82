/*
 * Builds the C# source of one partial class for a pair of schema records. It resolves the input
 * and output records from the full schema by path, then hands members to the configured
 * IPartialWriter in a fixed order: fields, constructor, Input, optional Parent, non-technical
 * child records, then the selected output fields. One CodeWriteContext carries the writer and the
 * naming delegate to every call.
 */
using System;
using System.Linq;
using System.Text;

using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	static class PartialGenerator
	{
		public static String CreateSource(PartialGeneratorOptions options)
		{
			var builder = new StringBuilder();
			var writer = new CsWriter(builder, "\t")
				.Using("System")
				.Using("System.Collections.Generic")
				.Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode")
				.Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals")
				.Using("VTS2.Base.Data")
				.NewLine()
				.BeginNamespace(options.TargetNamespace)
				.BeginClass(options.ClassName, TypeFlags.Partial);

			var fullSchema = (BaseSchemaObject)options.FullSchema;

			// A path that does not resolve stops generation with an exception naming that path,
			// rather than passing a null record to the writer.
			var input = fullSchema.ResolveRecord(options.InputRecord) ?? throw new Exception($"Record missing {options.InputRecord}.");
			var output = fullSchema.ResolveRecord(options.OutputRecord) ?? throw new Exception($"Record missing {options.OutputRecord}.");
			var w = options.DataWriter;

			var context = new CodeWriteContext
			{
				ClassNaming = options.ClassNaming,
				Writer = writer
			};

			w.WriteInternals(input, output, context);
			w.WriteCtor(options.ClassName, input, output, context);

			w.WriteInput(input, context);

			if (output.ParentRecord is not null)
				w.WriteParent(output.ParentRecord, context);

			foreach (var childRecord in output.ChildRecords.Where(i => !i.IsTechnical))
			{
				w.WriteProperty(childRecord, context);
			}

			// The blank line depends on the total child count, so it is written even when every
			// child record is technical and no child property was emitted.
			if (output.ChildRecords.Count > 0)
				writer.NewLine();

			foreach (var field in output.Fields.Where(options.FieldSelector))
			{
				w.WriteProperty(field, context);
			}

			writer
				.EndClass()
				.EndNamespace();

			return builder.ToString();
		}
	}

	class PartialGeneratorOptions
	{
		/// <summary>
		/// Accepts every field, so all output fields become properties unless a narrower selector
		/// is supplied.
		/// </summary>
		private static readonly Func<FieldSpec, Boolean> DefaultSelector = i => true;

		public SchemaPath InputRecord { get; set; }
		public SchemaPath OutputRecord { get; set; }
		public String TargetNamespace { get; set; }
		public String ClassName { get; set; }

		public Func<FieldSpec, Boolean> FieldSelector { get; set; } = DefaultSelector;
		public Func<RecordSpec, String> ClassNaming { get; set; } = Naming.DefaultNaming;

		public RecordSpec FullSchema { get; set; }

		public IPartialWriter DataWriter { get; set; }
	}
}
