/*
 * Emits design-time proxy classes as stubs only. They get a private parameterless constructor, no
 * backing fields, and get-only properties with a null getter expression, so the generated type
 * shows the schema's shape and descriptions but reads no data. A record property is typed
 * IReadOnlyList of the child class when the record is Multiple, otherwise the child class itself.
 */
using System;
using System.Collections.Generic;

using VTS2.Base.Data;

using static RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.TypeFlags;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	class DesignTimeProxyWriter : IProxyWriter
	{
		public static readonly IProxyWriter Instance = new DesignTimeProxyWriter();

		/// <summary>
		/// Writes nothing whatever includeParent says, because design-time proxies hold no record,
		/// map or scope fields.
		/// </summary>
		public void WriteInternals (RecordSpec record, CodeWriteContext context, Boolean includeParent) { }

		public void WriteCtor (RecordSpec record, ProxyFieldAccessType access, CodeWriteContext context, Boolean includeParent)
		{
			// Both the access type and includeParent are ignored, so every design-time proxy gets
			// the same empty private constructor.
			context.Writer.BeginContructor(context.ClassNaming(record), null, TypeFlags.Private).EndConstructor();
		}

		public void WriteParent (RecordSpec record, CodeWriteContext context)
		{
			context.Writer.WriteSummary(record.GetAnnotation<ADescription>()?.Value).WriteGetOnlyProperty(context.ClassNaming(record), "Parent", null, Public);
		}

		public void WriteProperty (FieldSpec field, ProxyFieldAccessType accessType, IEnumerable<String> accessors, CodeWriteContext context)
		{
			context.Writer
			.WriteSummary(field.GetAnnotation<ADescription>()?.Value)
			.WriteAttributeDecoration("SchemaPath", @$"@""{field.PathFromRoot()}""")
			.NewLine()
			.WriteGetOnlyProperty(
				SdoTypeMapping.ClrTypeName(field),
				Naming.CSharpIdentifier(field.Name),
				null,
				Public)
			.NewLine();
		}

		public void WriteProperty (RecordSpec record, ProxyFieldAccessType accessType, CodeWriteContext context)
		{
			var recordName = context.ClassNaming(record);
			var typeName = record.Multiple
				? $"IReadOnlyList<{recordName}>"
				: recordName;

			context.Writer
				.WriteAttributeDecoration("SchemaPath", @$"@""{record.PathFromRoot()}""")
				.NewLine()
				.WriteSummary(record.GetAnnotation<ADescription>()?.Value)
				.WriteGetOnlyProperty(typeName, Naming.CSharpIdentifier(record.Name), null, TypeFlags.Public)
				.NewLine();
		}
	}
}
