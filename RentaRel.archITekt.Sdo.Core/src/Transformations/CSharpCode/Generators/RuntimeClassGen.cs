/*
 * Generates one source file with two classes for a C# SDO. The RunTime class derives from
 * options.ClassName, computes each listed property once inside a scope named after it and writes
 * the value into the output DataRecord. The Descriptor class creates the RunTime instance and maps
 * aggregate names to delegates that read those properties. The RunTime class is written first
 * because the descriptor needs its name, and both names come back qualified with TargetNamespace.
 */
using System;
using System.Collections.Generic;
using System.Text;

using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
	static class RuntimeClassGenerator
	{
		private const String OutputField = "___output";
		private const String ScopeField = "___scope";
		private const String ProxyField = "___proxyRecord";

		public static RuntimeCodeData GenerateCode(ClassGeneratorOptions options)
		{
			var builder = new StringBuilder();
			var writer = new CsWriter(builder, "\t")
				.Using("System")
				.Using("System.Collections.Generic")
				.Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals")
				.Using("VTS2.Base.Data")
				.NewLine()
				.BeginNamespace(options.TargetNamespace);

			var runtimeClass = WriteRuntimeClass(writer, options);
			var descriptorClass = WriteDescriptorClass(writer, options, runtimeClass);

			writer.EndNamespace();

			var code = builder.ToString();

			return new RuntimeCodeData
			{
				Code = code,
				RuntimeClass = options.TargetNamespace + "." + runtimeClass,
				DescriptorClass = options.TargetNamespace + "." + descriptorClass
			};
		}

		private static String WriteDescriptorClass(CsWriter writer, ClassGeneratorOptions options, String runtimeClass)
		{
			var descriptorClass = options.ClassName + "Descriptor";
			const String invokerType = "Func<ICSharpSdo, object>";

			// write the descriptor class
			writer
				.NewLine()
				.BeginClass(descriptorClass, ["ICSharpSdoDescriptor"])
				.WriteExpressionMethod("ICSharpSdo", "CreateSdo", TypeFlags.Public,
					$"DataRecord input, DataRecord output",
					$"new {runtimeClass}(input, output)"
				)
				.NewLine()
				.WriteExpressionMethod(invokerType, "AggregateInvoker", TypeFlags.Public,
					$"string aggregate",
					$"_lookup.TryGetValue(aggregate, out var invoker) ? invoker : throw new Exception($\"Aggregate '{{aggregate}}' is not handled by '{options.ClassName}'.\")"
					)
				.NewLine()
				.BeginDictionary("_lookup", "string", invokerType)
			;

			foreach (var property in options.Properties)
			{
				// A property Total on class Price becomes the entry "Total" mapped to i =>
				// ((Price)i).Total, so property names double as aggregate keys.
				writer.WriteDictionaryEntry($"\"{property.Name}\"", $"i => (({options.ClassName})i).{property.Name}");
			}

			writer
				.EndDictionary()
				.EndClass()
			;

			return descriptorClass;
		}

		private static String WriteRuntimeClass(CsWriter writer, ClassGeneratorOptions options)
		{
			var inputClassName = options.ClassNaming(options.InputSchema);
			var outputClassName = options.ClassNaming(options.OutputSchema);
			var runtimeClass = options.ClassName + "RunTime";

			writer
				.BeginClass(runtimeClass, [options.ClassName, "ICSharpSdo"])
				.WriteField("DataRecord", OutputField, TypeFlags.Readonly)
				.WriteField("SdoExecutionScope", ScopeField, TypeFlags.Readonly)
				.WriteField(outputClassName, ProxyField, TypeFlags.Readonly)
				.NewLine()
			;

			foreach (var prop in options.Properties)
			{
				// Each property gets a value field and a __computed flag, which together cache the
				// first computed result.
				var (dataField, computedField) = FieldsForName(prop.Name);

				writer
					.WriteField(prop.NetDataType, dataField, TypeFlags.None)
					.WriteField("bool", computedField, TypeFlags.None);
			}

			writer
				.NewLine()
				.WriteExplicitGetOnlyProperty("ICSharpSdo", "string", "ModelName", $"\"{options.ClassName}\"")
				.NewLine()
				.BeginContructor(runtimeClass, ["DataRecord input", "DataRecord output"], TypeFlags.Public, thisCallArgs: "input, output, new SdoExecutionScope(), new RecordMap()")
				.EndConstructor()
				.NewLine()
				.BeginContructor(runtimeClass, ["DataRecord input", "DataRecord output", "SdoExecutionScope scope", "RecordMap map"], TypeFlags.Private, thisCallArgs: $"output, map.GetOrAdd(input, i => new {inputClassName}(i, map, scope)), map.GetOrAdd(output, i => new {outputClassName}(i, map, scope))")
				.WriteInstruction($"{ScopeField} = scope")
				.EndConstructor()
				.NewLine()
				.BeginContructor(runtimeClass, ["DataRecord output", $"{inputClassName} inputProxy", $"{outputClassName} outputProxy"], TypeFlags.Private, baseCallArgs: "inputProxy, outputProxy")
				.WriteIf("output == null", "throw new ArgumentNullException(\"output\")")
				.WriteInstruction($"{ProxyField} = outputProxy")
				.WriteInstruction($"{OutputField} = output")
				.EndConstructor()
				.NewLine()
			;

			foreach (var prop in options.Properties)
			{
				// The output field is looked up by property name; when none matches, the getter
				// always throws OutputMissing and never calls the base implementation.
				var field = options.OutputSchema.Fields[prop.Name];
				(var dataField, var computed) = FieldsForName(prop.Name);

				writer
					.BeginGetOnlyProperty(prop.NetDataType, prop.Name, TypeFlags.Override)
					.WriteIf($"{ScopeField}.Opened",
						prop.IndirectDependency
							? $"return {ProxyField}.{prop.Name}"
							: $"throw SdoExceptions.InvalidDependency({ScopeField})"
					)
					;

				if (field is not null)
					writer
					.WriteIf(computed ?? "", $"return {dataField}")
					.NewLine()
					.BeginUsing($"{ScopeField}.BeginScope(\"{prop.Name}\")")
					.WriteInstruction($"{dataField} = base.{prop.Name}")
					.Write(
						i =>
						{
							if (prop.EmitNullCheck)
								i.WriteIf($"{dataField} == null", $"throw SdoExceptions.NullResult()");
						}
					)
					.WriteInstruction($"{computed} = true;")
					.WriteInstruction($"{OutputField}[{field.Idx}] = {dataField}")
					.WriteInstruction($"return {dataField}")
					.EndUsing()
					;

				if (field is null)
					writer.WriteInstruction("throw SdoExceptions.OutputMissing()");

				writer.EndGetOnlyProperty().NewLine();
			}

			writer.EndClass();
			return runtimeClass;
		}

		internal static (String dataField, String computedField) FieldsForName(String name)
		{
			var croppedName = Naming.FieldForName(name);
			return (croppedName, croppedName + "__computed");
		}
	}

	class RuntimeCodeData
	{
		public String RuntimeClass { get; set; }
		public String DescriptorClass { get; set; }
		public String Code { get; set; }
	}

	class ClassGeneratorOptions
	{
		public RecordSpec InputSchema { get; set; }
		public RecordSpec OutputSchema { get; set; }
		public String TargetNamespace { get; set; }
		public String ClassName { get; set; }
		public Func<RecordSpec, String> ClassNaming { get; set; } = Naming.DefaultNaming;
		public IReadOnlyCollection<CSharpSdoPropertyInfo> Properties { get; set; }
	}

	class CSharpSdoPropertyInfo
	{
		public String Name { get; set; }
		public String NetDataType { get; set; }
		public Boolean IndirectDependency { get; set; }
		public Boolean EmitNullCheck { get; set; }
	}
}
