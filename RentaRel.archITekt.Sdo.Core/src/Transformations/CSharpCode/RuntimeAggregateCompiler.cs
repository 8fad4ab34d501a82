/*
 * Compiles user C# aggregate code in two passes. The first pass builds an analysis schema from the
 * data space and loads the code against it to find the declared aggregates and the schema paths
 * they depend on. If that pass succeeds, the second pass builds a runtime schema limited to those
 * paths, with an accessor for each aggregate's dependencies and a property descriptor for each
 * aggregate's output, and loads the code again. Both passes read their inputs from one
 * CSharpCompilationData. The runtime class and descriptor are only filled in when the second pass
 * runs.
 */
using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;

internal static class RuntimeAggregateCompiler
{
    public static RuntimeAggregateLoadResult Compile(CSharpCompilationData data)
    {
        var fullPath = data.FileInfo.FullFilePath;

        // Fields are left out of the partial selection when their SdoFileAnnotation names this
        // same file; a field without the annotation yields null, which never equals fullPath, so
        // it stays in.
        var initialSchema = CSharpAggregateLoader.CompileSchema(new SchemaCompilationParameters
        {
            Schema = data.DataSpace,
            InputFieldSelector = i => !i.IsTechnical,
            DataSpace = data.DataSpace,
            SdoFileInfo = data.FileInfo,
            PartialFieldSelector =
                i => !i.IsTechnical && i.GetAnnotation<SdoFileAnnotation>()?.FileName != fullPath,
            Usage = CompiledSchemaUsage.Analysis
        });
        // The analysis pass always uses CSharpOptions.Default, not the caller's options.
        var analysis = CSharpAggregateLoader.Load(data.UserCode, data.FileInfo, initialSchema, CSharpOptions.Default);

        // On failure the result carries the analysis errors, and RuntimeClass and
        // RuntimeDescriptor stay null.
        if (!analysis.Success) return RuntimeAggregateLoadResult.Build(analysis);

        var aggregates = analysis.Aggregates;
        var aggregatePaths = aggregates.Select(i => new SchemaPath(i.GlobalUniqueId.FullPath)).ToHashSet();
        // Collects every path that any aggregate depends on; a path can also be in aggregatePaths
        // when one aggregate reads another, and that overlap later sets IndirectDependency.
        var onlyDependencies = aggregates.SelectMany(i => i.Dependencies)
            .Select(i => new SchemaPath(i.FullPath)).ToHashSet();
        // Union of both sets, used by the runtime selectors to keep only aggregate or dependency
        // fields.
        var requiredPaths = aggregatePaths.Concat(onlyDependencies).ToHashSet();

        var inputSchema = data.InputSchema.Root();
        // Each dependency is resolved in the input schema first and then in the data space root
        // record; anything that is not a FieldSpec is dropped by OfType.
        var inputAccessors = aggregates.Select(i => new CSharpSdoAccessDescriptor
        {
            PropertyName = new SchemaPath(i.GlobalUniqueId.FullPath).LastElement,
            Dependencies = i.Dependencies
                .Select(j =>
                {
                    var path = new SchemaPath(j.FullPath);
                    return inputSchema.TryResolveElement(path) ??
                           data.DataSpace.RootRecordSafe().ResolveElement(path);
                })
                .OfType<FieldSpec>().ToList()
        });

        // Input fields and empty records are kept only when their path, with the prefer record
        // stripped for empty records, is in requiredPaths; a field with no path throws.
        var runtimeSchema = CSharpAggregateLoader.CompileSchema(new SchemaCompilationParameters
        {
            Schema = data.InputSchema.Schema,
            DataSpace = data.DataSpace,
            CSharpOptions = data.CSharpOptions,
            InputFieldSelector = i =>
                requiredPaths.Contains(i.PathFromSchemaRootRecord() ??
                                       throw new InvalidOperationException("Input field must be added to schema")),
            EmptyRecordSelector = i => requiredPaths.Contains(i.PathFromSchemaRootRecord()?.WithoutPrefferRecord() ??
                                                              throw new InvalidOperationException(
                                                                  "Empty record field must be added to schema")),
            SdoFileInfo = data.FileInfo,
            Usage = CompiledSchemaUsage.RuntimeExecution,
            AccessContext = new PathAccessContext(inputAccessors),
            RuntimeAggregates = aggregates.Select(i =>
            {
                // Single throws when an aggregate has no output or more than one.
                var output = i.Outputs.Single();
                var type = output.OutputDataType.ToNetType();
                return new CSharpSdoPropertyInfo
                {
                    Name = output.Name,
                    NetDataType = type.ToCompilableString(),
                    EmitNullCheck = type.CanStoreNull() && output.OutputDataType.Mandatory,
                    IndirectDependency = onlyDependencies.Contains(new SchemaPath(i.GlobalUniqueId.FullPath))
                };
            }).ToList(),
            RuntimeOutput = data.OutputSchema,
            PartialFieldSelector = i =>
            {
                // Partial fields exclude technical fields, fields with no path and the aggregates'
                // own paths.
                var path = i.PathFromSchemaRootRecord();
                return !i.IsTechnical && path is not null && !aggregatePaths.Contains(path);
            }
        });
        // The second load uses the caller's CSharpOptions.
        return RuntimeAggregateLoadResult.Build(
            CSharpAggregateLoader.Load(data.UserCode, data.FileInfo, runtimeSchema, data.CSharpOptions),
            runtimeSchema.RuntimeClass, runtimeSchema.RuntimeDescriptor);
    }
}

/// <summary>
/// The private constructor makes Build the only way to create one; Build copies Pdb, Errors,
/// Aggregates and Assembly from the given result.
/// </summary>
internal class RuntimeAggregateLoadResult : CSharpAggregateLoadResult
{
    public string RuntimeDescriptor { get; set; }
    public string RuntimeClass { get; set; }


    private RuntimeAggregateLoadResult()
    {
    }

    public static RuntimeAggregateLoadResult Build(CSharpAggregateLoadResult loadResult, string runtimeClass = null,
        string runtimeDescriptor = null)
    {
        return new RuntimeAggregateLoadResult
        {
            Pdb = loadResult.Pdb,
            Errors = loadResult.Errors,
            Aggregates = loadResult.Aggregates,
            Assembly = loadResult.Assembly,
            RuntimeClass = runtimeClass,
            RuntimeDescriptor = runtimeDescriptor
        };
    }
}

internal class CSharpCompilationData
{
    public SchemaSpec DataSpace { get; set; }
    public RecordSpec InputSchema { get; set; }
    public RecordSpec OutputSchema { get; set; }
    public CSharpSdoFileInfo FileInfo { get; set; }
    public string UserCode { get; set; }
    public CSharpOptions CSharpOptions { get; set; }
}
