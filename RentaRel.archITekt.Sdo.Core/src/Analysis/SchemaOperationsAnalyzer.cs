/*
 * Works out, from a list of schema operations applied to a record, which fields come out as
 * outputs and which paths the resulting values read as inputs. FindOutputs starts from the
 * record's output-annotated fields, drops deleted ones and swaps in renamed paths. It then appends
 * fields added by the operations and keeps one item per path under the record's root. FindInputs
 * replays the operations through MapInPlace and collects dependency paths from each field-value
 * resolution's copy or expression annotations. Expressions are resolved by the injected analyzer
 * against the schema handed to the replay callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.Map;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class SchemaOperationsAnalyzer
  {
    private readonly IAnalyzer _analysis;
    private readonly MapInPlace _mapInPlace;

    private class PathItem
    {
      public FieldSpec Field { get; set; }
      public string Path { get; set; }
    }

    public SchemaOperationsAnalyzer(IAnalyzer analysis, MapInPlace mapInPlace)
    {
      _analysis = analysis;
      _mapInPlace = mapInPlace;
    }

    public IEnumerable<AggregateOutput> FindOutputs(RecordSpec output, IEnumerable<SimpleSchemaOperation> operations)
    {
      // Materialised once because the three queries below each enumerate the operations.
      var opsList = operations.ToList();

      // Lazy query; an added field's path is its parent path combined with its own name.
      var created = opsList
        .OfType<AddSchemaElementOperation>()
        .Where(i => i.ObjectToAdd is FieldSpec)
        .Select(i => new PathItem
        {
          Field = (FieldSpec)i.ObjectToAdd,
          Path = i.SchemaPath.Combine(i.ObjectToAdd.Name).ToString()
        });

      // Maps a field's old full path to the same parent combined with the new name. ToDictionary
      // throws if two renames share one source path.
      var renames = opsList
        .OfType<CloneRenameSelectOperation>()
        .ToDictionary(i => i.SchemaPath.ToString(), i => i.SchemaPath.TrimEnd(1).Combine(i.NewName).ToString());

      // Deletions match by exact path string, so only the deleted path itself is dropped, not
      // fields beneath it.
      var deletions = opsList
        .OfType<DeleteSchemaElementOperation>()
        .Select(i => i.SchemaPath.ToString())
        .ToHashSet();

      var rootPath = output.PathFromRoot();

      return output.Fields
        .Where(fs => fs.HasAnnotation<SdoOutputAnnotation>())
        .Where(fs => !deletions.Contains(fs.PathFromRoot().ToString()))
        .Select(fs =>
          {
            // A renamed field keeps its spec but is reported under its new path.
            var sourcePath = fs.PathFromRoot().ToString();
            var renamePath = renames.GetIfPresent(sourcePath);
            return new PathItem
            {
              Field = fs,
              Path = renamePath ?? sourcePath
            };
          })
        .Concat(created)
        .DistinctBy(i => i.Path)
        .Where(i => new SchemaPath(i.Path).StartsWith(rootPath))
        .Select(i => new AggregateOutput
        {
          Name = new SchemaPath(i.Path).LastName,
          Type = VtsTypes.ToAggregateDataType(i.Field),
          Description = i.Field.GetAnnotation<ADescription>()?.Value
        })
        .ToList();
    }

    public IEnumerable<string> FindInputs(RecordSpec input, IEnumerable<SimpleSchemaOperation> operations)
    {
      var opsList = operations.ToList();
      var inputs = new HashSet<string>();

      // The cast to RecordSpec throws if the schema passed to the callback is not a record; the
      // set merges paths repeated across operations.
      _mapInPlace.ApplyOperations(input, opsList, (schema, operation) =>
        {
          if (operation is ResolveFieldValueOperation resolveOperation)
            inputs.UnionWith(AnalyzeOperation(resolveOperation, (RecordSpec)schema));
        });

      return inputs;
    }

    private IEnumerable<string> AnalyzeOperation(ResolveFieldValueOperation operation, RecordSpec resultSchema)
    {
      return operation.AnnotationsToSet
        .OfType<AnnotationsMappingBase>()
        .SelectMany(i => AnalyzeAnnotation(operation, i, resultSchema));
    }

    /// <summary>
    /// Constants add no inputs, and any other annotation subtype throws.
    /// </summary>
    private IEnumerable<string> AnalyzeAnnotation(SimpleSchemaOperation operation, AnnotationsMappingBase annotation, RecordSpec schema)
    {
      if (annotation is AConst)
        return Enumerable.Empty<string>();

      if (annotation is AExpression a)
        return AnalyzeExpression(operation, a, schema);

      // Copy paths are resolved relative to the parent of the field being set.
      if (annotation is ACopy c)
        return AnalyzeCopy(operation.SchemaPath.TrimEnd(1), c);

      throw new InvalidOperationException($"Unknown annotation type {annotation.GetType()}");
    }

    private static IEnumerable<string> AnalyzeCopy(SchemaPath path, ACopy annotation)
    {
      yield return path.Combine(annotation.Path).ToString();
    }

    private IEnumerable<string> AnalyzeExpression(SimpleSchemaOperation operation, AExpression annotation, RecordSpec schema)
    {
      // The formula is analysed with the target's parent as root and the target field itself as
      // the this-context.
      var path = operation.SchemaPath.TrimEnd(1);

      var input = new AnalysisInput
      {
        Schema = schema.Schema,
        RootPath = path.ToString(),
        Formula = annotation.Value,
        ThisContext = schema.ResolveField(operation.SchemaPath)
      };

      return _analysis.Analyze(input).Dependencies;
    }

  }
}
