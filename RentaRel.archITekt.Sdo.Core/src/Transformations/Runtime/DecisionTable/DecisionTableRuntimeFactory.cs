/*
 * Builds executable runners and validation descriptions for decision-table forms, with
 * TableAnalysis used on both paths. CreateRunner analyses the table against the runtime input
 * schema, keeps only the requested aggregates, and rejects missing or erroneous ones. It then
 * wraps one AggregateRunner thread factory per aggregate in a Runner. Each RunnerThread from that
 * Runner runs its thread runners in sequence on a record. LoadValid instead returns aggregate
 * descriptions with their errors and does not throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
  public class DecisionTableRuntimeFactory : SdoRtFactory<TableFormData>
  {
    private readonly TableAnalysis _tableAnalysis;

    public override bool HandlesMultiRecords => false;

    public DecisionTableRuntimeFactory(TableAnalysis tableAnalysis)
    {
      this._tableAnalysis = tableAnalysis;
    }

    public override ISdoRunner CreateRunner(TableFormData dto, SdoRunnerContext context)
    {
      // Requested aggregates are matched by name only, and duplicate names collapse into one set
      // entry.
      HashSet<string> requested =
        context.Aggregates.Select(i => i.Name).ToHashSet();
      AggregateAnalysisResult analysisResult = this.LoadAggregates(dto, context);
      List<AggregateAnalysisData> toExecute = analysisResult.Aggregates
        .Where(i => requested.Contains(i.Name))
        .ToList();
      // The analysed aggregates are filtered by the set, so a count below the set size means names
      // were absent; requesting A and B when only A is analysed throws and names B.
      if (toExecute.Count != requested.Count)
      {
        IEnumerable<string> requestedButInvalid = requested.Where(i
          => toExecute.All(j => j.Name != i));
        throw new InvalidOperationException(
          $"Not all requested aggregates were found in an SDO file ({string.Join(", ", requestedButInvalid)}).");
      }

      // Errors of the selected aggregates are checked before table-wide errors, so per-aggregate
      // messages win when both exist; errors of unrequested aggregates are ignored.
      var errors = toExecute
        .Where(i => i.Errors.Count > 0)
        .Select(i => i.Name + ": " + string.Join(", ", i.Errors) + ".")
        .ToList();
      if (errors.Count > 0)
        throw new InvalidOperationException(string.Join(" ", errors));

      if (analysisResult.Errors.Count > 0)
        throw new InvalidOperationException(string.Join(" ", analysisResult.Errors));

      // This single SdoContext instance is shared by every aggregate's parameters.
      SdoContext sdoContext = new SdoContext
      {
        InputSchema = context.InputSchema,
        Host = context.Host,
        OutputSchema = context.OutputSchema
      };
      // ToList fixes the parameter list before BuildThreadFactory is applied, and Runner
      // materialises the resulting factories once.
      return new Runner(toExecute.Select(i => new AggregateRunnerParameters
      {
        OutputName = i.Name,
        Context = sdoContext,
        Formulas = i.AnalyzedFormulas.Select(formula => new RuntimeReadyFormula()
        {
          KeyBinding = KeyDimensions.Convert<DecisionKeyValue, IPathKeyValue>(formula.KeyBinding),
          Text = formula.RawForm,
          TemplatingContext = formula.TemplatingContext
        }).ToList()
      }).ToList().Select(AggregateRunner.BuildThreadFactory));
    }

    /// <summary>
    /// Analysis receives the input and output schemas' root paths as strings, and the input
    /// record's schema as the schema spec.
    /// </summary>
    private AggregateAnalysisResult LoadAggregates(TableFormData dto, SdoRunnerContext context)
    {
      string inputPath = context.InputSchema.PathFromRoot().ToString();
      string outputPath = context.OutputSchema.PathFromRoot().ToString();
      DataSpaceContext spaceContext = new DataSpaceContext
      {
        SchemaSpec = context.InputSchema.Schema,
        ExpressionProvider = context.Host.Expressions
      };
      return _tableAnalysis.FindAggregates(
        dto.ToAnalysisContext(inputPath, outputPath, context.SdoGeneralDefinition.FileName),
        spaceContext);
    }

    public override InfoData<IEnumerable<IAggregateData>> LoadValid(
      TableFormData dto,
      ISdoMetaContext meta,
      ILoadContext context)
    {
      HashSet<AggregateGlobalId> requested = context.RequestedAggregates.AsHashSet();
      DataSpaceContext spaceContext = new DataSpaceContext
      {
        SchemaSpec = context.Schema,
        ExpressionProvider = context.ExpressionProvider
      };
      AggregateAnalysisResult analysisResult =
        _tableAnalysis.FindAggregates(
          dto.ToAnalysisContext(meta, context.FileName),
          spaceContext);

      IReadOnlyCollection<AggregateAnalysisData> aggregateAnalysisDataList = analysisResult.Aggregates;
      SchemaPath outputPath = new SchemaPath(meta.OutputPath);
      // Ids combine the data space with the output path plus the aggregate name, and filtering
      // compares these ids; an empty request keeps every aggregate found.
      var selected = aggregateAnalysisDataList.Select(i => new
        {
          Id = new AggregateGlobalId(meta.DataSpace, outputPath.Combine(i.Name, false).ToString()),
          Aggregate = i
        })
        .Where(i => requested.Count == 0 || requested.Contains(i.Id))
        .ToList();
      // Each description declares a single output named after the aggregate with its runtime type,
      // and one dependency per input.
      List<AggregateSimpleDescription> source =
        selected.Select(i => new AggregateSimpleDescription(
            i.Id,
            new[]
            {
              new AggregateOutputDescription(i.Aggregate.Name, i.Aggregate.RuntimeType)
            },
            i.Aggregate.Input.Select(j => new AggregateDependency(j)),
            meta.OutputPath,
            null))
          .ToList();

      // Per-aggregate errors, prefixed with the id and limited to the selected aggregates, are
      // returned with the table-wide errors instead of being thrown.
      IEnumerable<string> errors = selected.SelectMany(i
          => i.Aggregate.Errors.Select(error
            => $"{i.Id}: {error}"))
        .Concat(analysisResult.Errors);
      return InfoData.FromValue((IEnumerable<IAggregateData>) source, errors);
    }

    /// <summary>
    /// Holds thread factories built once per runner; each CreateRunnerThread call invokes every
    /// factory to get fresh thread runners.
    /// </summary>
    private class Runner : ISdoRunner, IDisposable
    {
      private readonly IReadOnlyCollection<AggregateRunner.ThreadFactory> _factories;

      public Runner(IEnumerable<AggregateRunner.ThreadFactory> factories)
      {
        _factories = factories.ToList();
      }

      public ISdoRunnerThread CreateRunnerThread()
      {
        return new RunnerThread(_factories.Select(i => i()));
      }

      void IDisposable.Dispose()
      {
      }
    }

    private class RunnerThread : ISdoRunnerThread, IDisposable
    {
      private readonly IReadOnlyCollection<AggregateRunner.ThreadRunner> _threadRunners;

      public RunnerThread(IEnumerable<AggregateRunner.ThreadRunner> threadRunners)
      {
        _threadRunners = threadRunners.ToList();
      }

      /// <summary>
      /// Runs each aggregate's thread runner in list order on the same input and output record; the
      /// processing context is not used.
      /// </summary>
      public void Execute(DataRecord input, DataRecord output, ICurrentProcessingContext context)
      {
        foreach (AggregateRunner.ThreadRunner threadRunner in _threadRunners)
          threadRunner(input, output);
      }

      void ISdoRunnerThread.GatherStatePostExec()
      {
      }

      void IDisposable.Dispose()
      {
      }
    }
  }
}
