/*
 * Provides the two IPartialWriter strategies that PartialGenerator calls to fill a partial class
 * linking an input record to an output record. RuntimePartialWriter keeps both proxies in readonly
 * fields, sets them in a two-argument constructor and forwards the generated Input, Parent and
 * schema properties to those fields. DesignTimePartialWriter writes no fields or constructor, only
 * documented get-only stubs with null getters. Both writers put a SchemaPath attribute carrying
 * the member's path from the schema root on record and field properties.
 */
using System;

using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	class RuntimePartialWriter : IPartialWriter
	{
		/// <summary>
		/// Holds no per-call state, only constants, so one shared instance serves every generation.
		/// </summary>
		public static IPartialWriter Instance = new RuntimePartialWriter();

		/// <summary>
		/// These names are used both when WriteInternals declares the fields and when the getters
		/// and constructor refer to them, so they must stay in step through these constants.
		/// </summary>
		private const String OutputVariable = "___outputRecord";
		private const String InputVariable = "___inputRecord";

		/// <summary>
		/// The parameter types come from the same ClassNaming delegate as the fields written by
		/// WriteInternals, so both calls must use the same context for the generated assignments to
		/// type-check.
		/// </summary>
		public void WriteCtor (String className, RecordSpec input, RecordSpec output, CodeWriteContext context)
		{
			context.Writer
				.BeginContructor(className, [$"{context.ClassNaming(input)} input", $"{context.ClassNaming(output)} output"], TypeFlags.Public)
				.WriteInstruction($"{InputVariable} = input")
				.WriteInstruction($"{OutputVariable} = output")
				.EndConstructor()
				.NewLine();
		}

		public void WriteInternals (RecordSpec input, RecordSpec output, CodeWriteContext context)
		{
			context.Writer.WriteField($"{context.ClassNaming(input)}", InputVariable, TypeFlags.Readonly)
				.WriteField($"{context.ClassNaming(output)}", OutputVariable, TypeFlags.Readonly)
				.NewLine();
		}

		public void WriteParent (RecordSpec record, CodeWriteContext context)
		{
			// Parent is not stored; the getter reads ___outputRecord.Parent, so it always reflects
			// the output proxy's own Parent.
			context.Writer.WriteGetOnlyProperty(context.ClassNaming(record), "Parent", $"{OutputVariable}.Parent", TypeFlags.Public).NewLine();
		}

		public void WriteProperty (RecordSpec record, CodeWriteContext context)
		{
			var recordName = context.ClassNaming(record);
			var typeName = record.Multiple
				? $"IReadOnlyList<{recordName}>"
				: recordName;

			var name = Naming.CSharpIdentifier(record.Name);

			context.Writer
				.WriteAttributeDecoration("SchemaPath", @$"@""{record.PathFromRoot()}""")
				.NewLine()
				.WriteGetOnlyProperty(typeName, name, $"{OutputVariable}.{name}", TypeFlags.Public);
		}

		public void WriteInput (RecordSpec input, CodeWriteContext context)
		{
			context.Writer.WriteGetOnlyProperty(context.ClassNaming(input), "Input", InputVariable, TypeFlags.Public).NewLine();
		}

		public void WriteProperty (FieldSpec field, CodeWriteContext context)
		{
			var name = Naming.CSharpIdentifier(field.Name);

			context.Writer
				.WriteAttributeDecoration("SchemaPath", @$"@""{field.PathFromRoot()}""")
				.NewLine()
				.WriteGetOnlyProperty(
					SdoTypeMapping.ClrTypeName(field),
					name,
					$"{OutputVariable}.{name}",
					TypeFlags.Public)
				.NewLine();
		}
	}

	class DesignTimePartialWriter : IPartialWriter
	{
		public static IPartialWriter Instance = new DesignTimePartialWriter();

		/// <summary>
		/// Design-time stubs need neither a constructor nor backing fields, so this hook and
		/// WriteInternals below write nothing.
		/// </summary>
		public void WriteCtor (String className, RecordSpec input, RecordSpec output, CodeWriteContext context)
		{

		}

		public void WriteInternals (RecordSpec input, RecordSpec output, CodeWriteContext context)
		{

		}

		public void WriteParent (RecordSpec record, CodeWriteContext context)
		{
			context.Writer.WriteSummary(record.GetAnnotation<ADescription>()?.Value)
				.WriteGetOnlyProperty(context.ClassNaming(record), "Parent", null, TypeFlags.Public).NewLine();
		}

		public void WriteInput (RecordSpec input, CodeWriteContext context)
		{
			context.Writer.WriteGetOnlyProperty(context.ClassNaming(input), "Input", null, TypeFlags.Public).NewLine();
		}

		public void WriteProperty (RecordSpec record, CodeWriteContext context)
		{
			var recordName = context.ClassNaming(record);
			var typeName = record.Multiple
				? $"IReadOnlyList<{recordName}>"
				: recordName;

			context.Writer
				.WriteSummary(record.GetAnnotation<ADescription>()?.Value)
				.WriteAttributeDecoration("SchemaPath", @$"@""{record.PathFromRoot()}""")
				.NewLine()
				.WriteGetOnlyProperty(typeName, Naming.CSharpIdentifier(record.Name), null, TypeFlags.Public)
				.NewLine();
		}

		public void WriteProperty (FieldSpec field, CodeWriteContext context)
		{
			context.Writer
				.WriteSummary(field.GetAnnotation<ADescription>()?.Value)
				.WriteAttributeDecoration("SchemaPath", @$"@""{field.PathFromRoot()}""")
				.NewLine()
				.WriteGetOnlyProperty(
					SdoTypeMapping.ClrTypeName(field),
					Naming.CSharpIdentifier(field.Name), null,
					TypeFlags.Public
					)
				.NewLine();
		}
	}
}
