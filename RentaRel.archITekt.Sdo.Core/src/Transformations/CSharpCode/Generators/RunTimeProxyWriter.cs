/*
 * Emits a runtime proxy class around a DataRecord. Readonly fields hold the record, a RecordMap
 * and an SdoExecutionScope, and each non-technical child record gets a ValueContainer that caches
 * its proxy. Field getters cast the value stored at the field's index, with access checked against
 * the open scope. Child and Parent getters fetch or create proxies through map.GetOrAdd and keep
 * the result in their container.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VTS2.Base.Data;

using static RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.TypeFlags;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	class RunTimeProxyWriter : IProxyWriter
	{
		/// <summary>
		/// Generated code also uses these names as literals (__record, __scope, __map and
		/// __parentProxy in WriteCtor and WriteParent), so a rename here must be matched there.
		/// </summary>
		private const string RecordField = "__record";
		private const string ScopeField = "__scope";
		private const string MapField = "__map";
		private const string ParentField = "__parentProxy";

		public static readonly IProxyWriter Instance = new RunTimeProxyWriter();

		public void WriteInternals (RecordSpec record, CodeWriteContext context, Boolean includeParent)
		{
			var builder = context.Writer
				.WriteField("DataRecord", RecordField, Readonly)
				.WriteField("RecordMap", MapField, Readonly)
				.WriteField("SdoExecutionScope", ScopeField, Readonly)
				.NewLine();

			foreach (var childRecord in record.ChildRecords.Where(i => !i.IsTechnical))
			{
				var name = context.ClassNaming(childRecord);
				// FieldNameFor is also used by WriteProperty(RecordSpec), so the cache field and
				// its getter agree; a child whose identifier is Orders gets __proxyOrders.
				var field = FieldNameFor(childRecord);

				var type = childRecord.Multiple
					? $"IReadOnlyList<{name}>"
					: name;

				builder.WriteField($"ValueContainer<{type}>", field, Readonly);
			}

			if (includeParent)
				builder.NewLine().WriteField($"ValueContainer<{context.ClassNaming(record.ParentRecord)}>", ParentField, TypeFlags.None);

			builder.NewLine();
		}

		public void WriteCtor (RecordSpec record, ProxyFieldAccessType access, CodeWriteContext context, Boolean includeParent)
		{
			var builder = context.Writer.BeginContructor(context.ClassNaming(record), ["DataRecord record", "RecordMap map", "SdoExecutionScope scope"], Public);

			// The proxy is registered in the map before its fields are assigned; access values
			// other than ReadOnly and NotAccessible produce an empty constructor body.
			if (access is ProxyFieldAccessType.ReadOnly)
				builder
					.WriteInstruction("map.Register(record, this)")
					.WriteInstruction("__record = record")
					.WriteInstruction("__scope = scope")
					.WriteInstruction("__map = map");

			if (access is ProxyFieldAccessType.NotAccessible)
				builder.WriteInstruction("throw SdoExceptions.AccessDenied(scope)");


			builder.EndConstructor();
		}

		private static string FieldNameFor (BaseSchemaObject record)
		{
			return $"__proxy{Naming.CSharpIdentifier(record.Name)}";
		}

		public void WriteParent (RecordSpec record, CodeWriteContext context)
		{
			var name = context.ClassNaming(record);

			context.Writer.WriteTernaryGetProperty(name, "Parent",
				condition: "__parentProxy.IsSet",
				trueStatement: "__parentProxy.Value",
				falseStatement: $"__parentProxy.SetAndGet(__map.GetOrAdd(__record.Parent, i => new {name}(i, __map, __scope)))"
			);
		}

		public void WriteProperty (FieldSpec field, ProxyFieldAccessType accessType, IEnumerable<String> accessors, CodeWriteContext context)
		{
			var propName = Naming.CSharpIdentifier(field.Name);
			// Names the static set of scope names allowed to read this field; the set is only
			// declared for ReadOnly access.
			var accessField = Naming.FieldForName(propName) + "__access";

			if (accessType == ProxyFieldAccessType.ReadOnly)
			{
				context.Writer
					.WriteField(
						"HashSet<string>", accessField,
						Readonly | Static,
						$"new HashSet<string> {{ {String.Join(", ", accessors.Select(i => $"\"{i}\""))} }}"
					).NewLine();
			}

			var typeName = SdoTypeMapping.ClrTypeName(field);

			const String current = "__scope.Current";
			const String incomplete = "__scope.Opened";

			context.Writer
				.WriteAttributeDecoration("SchemaPath", @$"@""{field.PathFromRoot()}""")
				.NewLine();

			if (accessType == ProxyFieldAccessType.ReadOnly)
				context.Writer.WriteTernaryGetProperty(typeName, propName,
					condition: $"!{incomplete} || {accessField}.Contains({current})",
					trueStatement: $"({typeName}){RecordField}[{field.Idx}]",
					falseStatement: $"throw SdoExceptions.AccessDenied(__scope)"
					);
			else
				context.Writer.WriteGetOnlyProperty(typeName, propName, "throw SdoExceptions.OutputMissing()", TypeFlags.Public);

			context.Writer.NewLine();
		}

		public void WriteProperty (RecordSpec record, ProxyFieldAccessType accessType, CodeWriteContext context)
		{
			var fieldName = FieldNameFor(record);
			var recordName = context.ClassNaming(record);
			var typeName = record.Multiple
				? $"IReadOnlyList<{recordName}>"
				: recordName;

			if (accessType == ProxyFieldAccessType.NotAccessible)
			{
				context.Writer
					.WriteAttributeDecoration("SchemaPath", @$"@""{record.PathFromRoot()}""")
					.NewLine()
					.WriteGetOnlyProperty(typeName, Naming.CSharpIdentifier(record.Name), "throw SdoExceptions.AccessDenied(__scope)", Public);

				return;
			}

			if (accessType != ProxyFieldAccessType.ReadOnly)
				throw new ArgumentException($"Unknown access type {accessType}.");

			var builder = context.Writer
				.WriteAttributeDecoration("SchemaPath", @$"@""{record.PathFromRoot()}""")
				.NewLine()
				.BeginGetOnlyProperty(typeName, Naming.CSharpIdentifier(record.Name), TypeFlags.None)
				.WriteIf($"{fieldName}.IsSet", $"return {fieldName}.Value")
				.NewLine()
				.WriteInstruction($"var child = {RecordField}.FirstChildAt({record.Idx})");

			if (record.Mandatory)
				builder.WriteIf($"child == null", $"throw new SdoMandatoryRecordNullException(\"{record.Name}\")");
			if (!record.Mandatory)
				builder.WriteIf($"child == null", $"return {fieldName}.SetAndGet({(record.Multiple ? $"Array.Empty<{recordName}>()" : "null")});");

			// Multiple children are wrapped in a DataRecordList whose element factory goes through
			// the map, while a single child goes straight through map.GetOrAdd; either result is
			// cached, so later reads return the same object.
			var proxy = record.Multiple
				? $"new DataRecordList<{recordName}>(child, i => __map.GetOrAdd(i, j => new {recordName}(j, __map, __scope)))"
				: $"__map.GetOrAdd(child, i => new {recordName}(i, __map, __scope))";

			builder
				.WriteInstruction($"var proxy = {proxy}")
				.WriteInstruction($"return {fieldName}.SetAndGet(proxy)")
				.EndGetOnlyProperty()
				.NewLine()
			;
		}
	}
}
