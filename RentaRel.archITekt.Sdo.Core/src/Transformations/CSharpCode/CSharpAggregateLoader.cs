/*
 * Turns a schema and a user's C# class into aggregate definitions in two steps. CompileSchema
 * generates proxy, partial and shared attribute source, plus a runtime class for RuntimeExecution
 * only. It parses each non-empty piece into a syntax tree and bundles the trees with the filtered
 * input schema. Load passes those trees and the user code to UserCodeLoader, turns each member
 * found into an aggregate description, and merges loader errors, unsupported types and bad
 * nullability into one error list.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
    internal static class CSharpAggregateLoader
	{

		public static CompiledSchemaSpec CompileSchema(SchemaCompilationParameters parameters)
		{
			IProxyWriter proxyWriter;
			IPartialWriter partialWriter;

			// Every usage except DesignTime takes the runtime writers. The runtime class further
			// down is generated for RuntimeExecution alone.
			if (parameters.Usage != CompiledSchemaUsage.DesignTime)
			{
				proxyWriter = RunTimeProxyWriter.Instance;
				partialWriter = RuntimePartialWriter.Instance;
			}
			else
			{
				proxyWriter = DesignTimeProxyWriter.Instance;
				partialWriter = DesignTimePartialWriter.Instance;
			}

			CSharpSdoFileInfo sdoFileInfo = parameters.SdoFileInfo;

			// One naming function is shared by every generator, so all of them name record classes
			// alike.
			Func<RecordSpec, string> classNaming = Naming.ClassNamingFor(sdoFileInfo.DataSpace, sdoFileInfo.ClassName);

			// Filters a clone in place rather than parameters.Schema. It keeps the fields the
			// input selector accepts and drops technical records, and its Schema is what the
			// returned spec exposes.
			RecordSpec pureInputRecordTemplate = parameters.Schema.Clone().RootRecord.FilterFieldsInPlace(parameters.InputFieldSelector).FilterRecordsInPlace(i => !i.IsTechnical);
		
			string proxyCode = DataRecordProxyGenerator.CreateSource(new RecordGeneratorOptions()
			{
				DataWriter = proxyWriter,
				SchemaRoot = new RecordGenerationRoot()
				{
					DataSpaceSchema = parameters.DataSpace,
					UserSchema = pureInputRecordTemplate,
				},
				StartRecord = sdoFileInfo.OutputRecord,
				ClassNaming = classNaming,
				TargetNamespace = sdoFileInfo.Namespace,
				AccessContext = parameters.AccessContext
			});

			string partialCode = PartialGenerator.CreateSource(new PartialGeneratorOptions()
			{
                DataWriter = partialWriter,
				TargetNamespace = sdoFileInfo.Namespace,
				InputRecord = sdoFileInfo.InputRecord,
				OutputRecord = sdoFileInfo.OutputRecord,
				FullSchema = parameters.DataSpace,
				ClassNaming = classNaming,
				ClassName = Naming.CSharpIdentifier(sdoFileInfo.ClassName),
				FieldSelector = parameters.PartialFieldSelector,
			});

			string attributeCode = SharedCodeGenerator.CreateSource(sdoFileInfo.Namespace);

			// For other usages runtimeCode is null. The Runtime entry below then gets null code
			// and is filtered out, and the descriptor and class stay null.
			RuntimeCodeData runtimeCode = parameters.Usage == CompiledSchemaUsage.RuntimeExecution
				? RuntimeClassGenerator.GenerateCode(new ClassGeneratorOptions()
				{
					ClassName = Naming.CSharpIdentifier(sdoFileInfo.ClassName),
					TargetNamespace = sdoFileInfo.Namespace,
					ClassNaming = classNaming,
					OutputSchema = parameters.RuntimeOutput,
					InputSchema = pureInputRecordTemplate.Schema.RootRecordSafe().ResolveRecord(sdoFileInfo.InputRecord),
					Properties = parameters.RuntimeAggregates
				})
				: null;

			// Entries with null or empty code are dropped before parsing. Under EmitSource, each
			// remaining Name also becomes part of the temporary file name.
			var generatedCode = new[]
			{
				(Code: proxyCode, Name: "Proxy"),
				(Code: partialCode, Name: "Partial"),
				(Code: attributeCode, Name: "Attributes"),
				(Code: runtimeCode?.Code, Name: "Runtime"),
			}
			.Where(i => !string.IsNullOrEmpty(i.Code))
			.Select(i => new CSharpGeneratedCode()
			{
				Name = i.Name,
				Code = i.Code,
				SyntaxTree = CSharp.Parse(i.Code, parameters.CSharpOptions, i.Name)
			})
			.ToList();

			return new CompiledSchemaSpec()
			{
				GeneratedCode = generatedCode,
				Schema = pureInputRecordTemplate.Schema,
				Usage = parameters.Usage,

				RuntimeDescriptor = runtimeCode?.DescriptorClass,
				RuntimeClass = runtimeCode?.RuntimeClass
			};
		}



		public static CSharpAggregateLoadResult Load(string userCode, CSharpSdoFileInfo sdoInfo, CompiledSchemaSpec schema, CSharpOptions csharpOptions)
		{
			UserCodeLoadResult result = UserCodeLoader.Load(new UserCodeInput()
			{
				ClassName = Naming.CSharpIdentifier(sdoInfo.ClassName),
				GeneratedSyntax = schema.GeneratedCode.Select(i => i.SyntaxTree).ToList(),
				Namespace = sdoInfo.Namespace,
				UserCode = userCode,
				CSharpOptions = csharpOptions,
			});


			// Members lacking an attempted CLR type get a null Aggregate without conversion, so
			// they are reported as invalid types below.
			var info = result.Aggregates.Select(i => new
			{
				Aggregate = i.AttemptedClrType != null ? i.ToAggregateDataOrNull(sdoInfo.DataSpace, sdoInfo.OutputRecord) :null,
				Info = i
			}).ToList();

			// The %type% and %name% placeholders are replaced in each template. One member can
			// produce both an invalid-type and an invalid-nullability message.
			var invalidAggregateTypes = info.Where(i => i.Aggregate == null).Select(i => Lang.CSharpAnalysisInvalidDataType.Replace("%type%", i.Info.DisplayType.ToString()).Replace("%name%", i.Info.Name));
			var invalidNullabilities = info.Where(i => !i.Info.ValidNullability).Select(i => Lang.CSharpAnalysisInvalidNullability.Replace("%name%", i.Info.Name));

			var allErrors = result.Errors.Concat(invalidAggregateTypes).Concat(invalidNullabilities);

			return new CSharpAggregateLoadResult()
			{
				Errors =  allErrors.ToList(),
				Aggregates = info.Where(i => i.Aggregate != null && i.Info.ValidNullability).Select(i => i.Aggregate).MarkNotNull().ToList(),

				Assembly = result.Assembly,
				Pdb = result.Pdb
			};
		}

		private static IAggregateData ToAggregateDataOrNull(
			this CSharpAggregateInfo info, 
			string dataSpace, 
			SchemaPath path)
		{
			if (info.AttemptedClrType == null)
			{
				throw new ArgumentException(nameof(info));
			}

			// Nullable means a Nullable<T> type such as int?, or a reference type flagged
			// CanBeNull. A plain value type such as int is never nullable, whatever CanBeNull
			// says.
			bool nullable = Nullable.GetUnderlyingType(info.AttemptedClrType) != null || (!info.AttemptedClrType.IsValueType && info.CanBeNull);

			var type = AggregateDataTypeInfo.FromNetOrDefault(
				info.AttemptedClrType,
				!nullable);

			if (type == null)
			{
				return null;
			}


			// The global id is the output record path extended by the member name, and the
			// description has one output named after the member.
			return new AggregateSimpleDescription(
				new AggregateGlobalId(
					dataSpace,
					path.Combine(info.Name, false).ToString()),
				new[] {
					new AggregateOutputDescription(info.Name, type.Value)
				},
				info.Dependencies.Select(i => new AggregateDependency(i)),
				path.ToString(),
				info.Summary
				);
		}
	}
}
