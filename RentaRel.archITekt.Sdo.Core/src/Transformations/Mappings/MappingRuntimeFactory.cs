/*
 * Builds the runtime pieces and the load-time description for a mapping component that wraps
 * another aggregate, the inner one named by the mapping's InputDataSpace and InputAggregate.
 * CreateRunner accepts at most one aggregate and hands it to CreateRuntimeData. That method maps
 * the outer input schema with the input operations and extends the output schema with the inner
 * outputs. It then seals the schemas, works out which field indices to copy, and builds the inner
 * runner against the mapped input. LoadValid loads the inner aggregate and gathers errors from
 * input operations, output operations and dependency checks, each prefixed with the mapping's own
 * id. It returns a single description, or none when the inner aggregate or its output schema is
 * unavailable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings;

public class MappingRuntimeFactory : ISdoRtFactory
{
	private readonly Mappings _mappings;
	private readonly MapInPlace _mapInPlace;
	private readonly IRuntimeBuilder _builder;

	public MappingRuntimeFactory(Mappings mappings, MapInPlace mapInPlace, IRuntimeBuilder builder)
	{
		_mappings = mappings;
		_mapInPlace = mapInPlace;
		_builder = builder;
	}
    
	public ISdoRunner CreateRunner(SdoRunnerContext context)
	{
		var mapping = (MappingData)context.Dto;

		// More than one aggregate throws here, and zero makes Single below throw, so exactly one
		// reaches CreateRuntimeData.
		if (context.Aggregates.Count > 1)
		{
			var message = $"Unable to map more than one aggregate {context.Aggregates.Count} at a time.";
			throw new InvalidOperationException(message);
		}

		var aggregate = context.Aggregates.Single();
        
		return CreateRuntimeData(mapping, context, aggregate);
	}

	public Type ComponentType => typeof(MappingData);
	public bool HandlesMultiRecords => false;

	private MappingRuntimeData CreateRuntimeData(MappingData mapping, SdoRunnerContext context, AggregateDescription aggregate)
	{
		// The inner aggregate comes from the mapping's own settings; the context aggregate only
		// supplies the outer input and output paths.
		var innerId = new AggregateGlobalId(mapping.InputDataSpace , mapping.InputAggregate);
		var innerAggregate =
			_mappings.LoadAggregateOrNull(innerId) ??
			throw new InvalidOperationException($"Unable to load inner aggregate with id {innerId}");
        
		// Input operations run against the outer input root, and the result is wrapped so that
		// aggregate.InputDataPath lines up with the inner aggregate's InputDataPath.
		var inInputSchema = MappedInputSchema.PrepareForEval(context.InputSchema.Schema.RootRecord , mapping.Input.AsReadOnly());
		var smip = _mapInPlace.CreateRuntime(inInputSchema, mapping.Input.AsReadOnly());
		var inputSchema = new MappedInputSchema(smip.ResultSchema, new SchemaPath(aggregate.InputDataPath) , new SchemaPath(innerAggregate.InputDataPath));
		var innerOutput = MappedOutputSchema.AppendInnerOutputs(context.OutputSchema, innerAggregate);
		
		// Only the output operations chosen by FindRuntimeOperations run at runtime; post is the
		// record at aggregate.OutputPath in their result.
		var operations = OutputOperations.FindRuntimeOperations(mapping.Output.AsReadOnly());
		var smop = _mapInPlace.CreateRuntime(innerOutput.Record.Schema.RootRecord, operations.AsReadOnly());
		var post = smop.ResultSchema.ResolveRecord(new SchemaPath(aggregate.OutputPath));
		
		// All three schemas are sealed before field indices are read for copies and before the
		// inner runner is built from them.
		smop.ResultSchema.Seal();
		inputSchema.Seal();
		post.Seal();
		
		// Each rename from AppendInnerOutputs is turned from field names into a source and target
		// index pair within post.
		var copies = OutputOperations
			.FindFieldsToCopy(post, mapping.Output.AsReadOnly())
			.Concat(innerOutput.Renames.Select(i => new SchemaIndexPair(post.Fields[i.Source].Idx, post.Fields[i.Target].Idx)))
			.ToList();

		// The inner runner is created while a record of inputSchema is pinned, taking that record
		// as input and post as output.
		var innerRunner = inputSchema.WithPinnedRecord(i => _builder
			.CreateRunner(innerId, context.Host, i, post, context.ProcessingContext));
		
		return new MappingRuntimeData
		{
			InputSmip = smip,
			OutputSmip = smop,
			InputSchema = inputSchema,
			OutputSchema = post,
			Renames = copies.ToList(),
			InnerRunner = innerRunner
		};
	}

	public InfoData<IEnumerable<IAggregateData>> LoadValid(object dto, ISdoMetaContext meta, ILoadContext context)
	{
		var mapping = (MappingData)dto;
		var innerId = new AggregateGlobalId(mapping.InputDataSpace, mapping.InputAggregate);
		// The last part of the id is the file name without extension, so "orders.yaml" gives
		// "orders", placed under meta.OutputPath.
		var selfId = new AggregateGlobalId(meta.DataSpace, AggregatePath.Combine(meta.OutputPath, Path.GetFileNameWithoutExtension(context.FileName)));
		
		var innerLoad = _builder.LoadValidOrNull(innerId, context);
		// When the inner aggregate does not load, no description is produced and innerLoad's own
		// result is passed on unchanged.
		if (innerLoad.Value is not {} innerAggregate)
		{
			return innerLoad.WithValue(Enumerable.Empty<IAggregateData>());
		}
		
		var processedInput =
			_mapInPlace.ApplyOperations(context.Schema, mapping.Input, out var errors);
		var schema = Mappings.BuildOutputSchema(context.Schema, selfId, innerAggregate, meta.OutputPath);
		
		var outputErrors = FindSchemaOperationErrors(schema, mapping.Output);
		var simpleErrors = FindSchemaDiffs(innerAggregate.Dependencies, processedInput, meta.InputDataPath);
		var allErrors = errors.Concat(outputErrors).Concat(simpleErrors);
		// FindSchemaDiffs is lazy, so its checks and record pin only run when ToList enumerates
		// here.
		var allErrorStrings = allErrors.Select(i => $"{selfId}: {i}").ToList();
		
		var innerInput = _mappings.BuildOutputSchemaOrNull(selfId, innerId, meta.OutputPath);
		// Without an inner output schema, no description is produced, but the collected errors are
		// still returned.
		if (innerInput is not {} ii)
		{
			return innerLoad.WithValue(Enumerable.Empty<IAggregateData>(), allErrorStrings);
		}
		
		var innerRo = new RecordOperations { Operations = mapping.Input.ToList(), RootRecord = context.Schema.RootRecord };
		var outerRo = new RecordOperations { Operations = mapping.Output.ToList(), RootRecord = ii };
		var mapRes = _mappings.FindMappings(innerRo, outerRo, meta, innerAggregate.Dependencies);

		var data = new AggregateSimpleDescription(
			selfId,
			mapRes.Outputs.Select(i =>
			{
				// An unnamed output is allowed only as the sole output, and it then takes the file
				// name as its name.
				if (i.Name == null && mapRes.Outputs.Count > 1)
				{
					throw new InvalidOperationException("Multi output aggregates can not have unnamed outputs.");
				}
				return new AggregateOutputDescription(i.Name ?? Path.GetFileNameWithoutExtension(context.FileName), i.Type);
			}),
			mapRes.Inputs.Select(i => new AggregateDependency((string)i)),
			meta.OutputPath,
			null
		);
		return innerLoad.WithValue<IEnumerable<IAggregateData>>(new [] { data }, allErrorStrings);
	}

	/// <summary>
	/// Pins the record at innerRootPath for the whole enumeration. Each dependency that does not
	/// resolve to a field yields a missing-field message. A dependency that declares a type the
	/// field's type cannot be assigned to yields a mismatch message. Lookups use the dependency's
	/// own path, while messages show it combined with innerRootPath.
	/// </summary>
	private static IEnumerable<string> FindSchemaDiffs(IEnumerable<AggregateDependency> requiredPaths, BaseSchemaObject outerRoot, string innerRootPath)
	{
		using var pinRecord = outerRoot.ResolveRecord(new SchemaPath(innerRootPath)).Pin();
		RecordSpec pinned = pinRecord;
		
		foreach (var dep in requiredPaths)
		{
			var fullPath = AggregatePath.Combine(innerRootPath, dep.FullPath);
			if (pinned.TryResolveElement(new SchemaPath((string)dep)) is not FieldSpec field)
			{
				yield return Lang.MappingFieldMissing.Replace("%path%", fullPath);
				continue;
			}
			
			var innerType = field.ToAggregateDataType();
			if (dep.DataType is {} dataType && !dataType.IsAssignableFrom(innerType))
			{
				yield return Lang.MappingFieldTypeMismatch.Replace("%path%", fullPath).Replace("%expected%", dep.DataType.ToString()).Replace("%actual%", innerType.ToString());
			}
		}
	}
	
	/// <summary>
	/// Runs the output operations on the schema root only to collect their errors; the resulting
	/// schema is discarded.
	/// </summary>
	private IEnumerable<string> FindSchemaOperationErrors(SchemaSpec schema, IEnumerable<SimpleSchemaOperation> operations)
	{
		var root = schema.RootRecord;
		_mapInPlace.ApplyOperations(root, operations, out var errors);

		return errors;
	}
}
