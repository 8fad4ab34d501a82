/*
 * Applies a list of simple schema operations to a record schema through SchemaMapInPlace, either
 * to compute the resulting schema and its errors or to build a runtime that maps data records.
 * Both paths build a fresh SchemaMapInPlace from the operations and fix it in the mapping host
 * before evaluating. MapInPlaceRuntime keeps one evaluator per managed thread, each with its own
 * thread data, so records processed on different threads do not share runner state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base;
using VTS2.Base.Data;
using VTS2.Base.Data.Map;
using VTS2.Base.Data.Map.Operations;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Expression;
using VTS2.Base.Utilities;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class MapInPlace
  {
    private readonly IMappingHost _host;
    public MapInPlace(IMappingHost host)
    {
      _host = host;
    }
    public RecordSpec ApplyOperations(RecordSpec input, IEnumerable<SimpleSchemaOperation> operations, System.Action<SchemaSpec, SimpleSchemaOperation> onStep)
    {
      return ApplyOperations(input, operations, onStep, out var _);
    }

    public RecordSpec ApplyOperations(RecordSpec input, IEnumerable<SimpleSchemaOperation> operations, out IReadOnlyList<string> errors)
    {
      return ApplyOperations(input, operations, (_, __) => {  }, out errors);
    }

    public RecordSpec ApplyOperations(RecordSpec input, IEnumerable<SimpleSchemaOperation> operations, System.Action<SchemaSpec, SimpleSchemaOperation> onStep, out IReadOnlyList<string> errors)
    {
      // Each call builds its own SchemaMapInPlace from CloneOperation results, so the handler
      // attached below goes on a fresh instance.
      var smip = BuildSmip(operations);
      var errorsList = new List<SchemaError>();

      // onStep is attached only for this evaluation and removed right after it.
      smip.EvalStepApplied += onStep;
      var result = smip.EvalSchema(initialApplyToInput: false, input, errorsList).RootRecordSafe();
      smip.EvalStepApplied -= onStep;

      // Only fatal errors are reported, by their descriptions; non-fatal ones are dropped, so a
      // non-empty error list can still give an empty result.
      errors = errorsList.Count == 0
        ? System.Array.Empty<string>()
        : errorsList.FatalErrors().Select(i => i.Description).ToList();
      return result;
    }

    private SchemaMapInPlace BuildSmip(IEnumerable<SimpleSchemaOperation> operations)
    {
      var smip = new SchemaMapInPlace()
      {
        Operations = new System.Collections.ObjectModel.ObservableCollection<SimpleSchemaOperation>(
          operations.Select(i => i.CloneOperation()))
      };
      smip.FixInBlock(_host);
      return smip;
    }

    public IMapInPlace CreateRuntime(RecordSpec input, IReadOnlyCollection<SimpleSchemaOperation> operations)
    {
      // With no operations the input schema is the result and records pass through untouched, so
      // no SchemaMapInPlace is built.
      if (operations.Count == 0)
        return new EmptyMapInPlace(input);
      
      var smip = BuildSmip(operations);
      var errors = new List<SchemaError>();
      var result = smip.EvalSchema(initialApplyToInput: false, input, errors, runtime: true).RootRecordSafe();
      var fatalErrors = errors.FatalErrors().ToList();
      // Any fatal error stops construction with an exception naming them all.
      if (fatalErrors.Count > 0)
      {
        throw new Exception($"Unable to build a runtime: {string.Join(", ", fatalErrors)}");
      }
      
      return new MapInPlaceRuntime(smip, result);
    }

    private class EmptyMapInPlace : IMapInPlace
    {
      public EmptyMapInPlace(RecordSpec schema)
      {
        ResultSchema = schema;
      }

      public RecordSpec ResultSchema { get; }

      public void ProcessData(VTS2.Base.Data.DataRecord record)
      {
        
      }
    }
  }
  
  public class MapInPlaceRuntime : IMapInPlace
  {
    private readonly SchemaMapInPlace _smip;
    private readonly ConcurrentLookup<int, Action<DataRecord>> _threadData;

    public MapInPlaceRuntime(SchemaMapInPlace smip, RecordSpec resultSchema)
    {
      ResultSchema = resultSchema;
      _smip = smip;
      
      // Evaluators come from CreateEvaluator and are keyed by managed thread id.
      _threadData = new ConcurrentLookup<int, Action<DataRecord>>(i => CreateEvaluator());
    }

    public void ProcessData(DataRecord record)
    {
      // The calling thread's evaluator is used, so concurrent callers each run their own runner.
      _threadData.Get(System.Threading.Thread.CurrentThread.ManagedThreadId).Invoke(record);
    }

    public RecordSpec ResultSchema { get; }

    private Action<DataRecord> CreateEvaluator()
    {
      var threadData = new RunnerThreadData();
    
      var runner = new SchemaMapInPlace.Runner(_smip, threadData, ValidationErrorAdded);
	  threadData.SmipRunner = runner;

      return i =>
      {
        // EvalData receives the record only through the thread data, so it is stored there first.
        threadData.InputRecord = i;
        runner.EvalData(threadData);
      };

    }

    /// <summary>
    /// Validation errors raised by the runner are discarded.
    /// </summary>
    private static void ValidationErrorAdded(object sender, VTS2.Base.Data.Map.ValidationErrorEventArgs e)
    {
    }
    
    
     private class RunnerThreadData : SchemaMapInPlace.IMappingThreadData
      {
        public DataRecord InputRecord { get; set; }
        public ExpressionGroupRunner ExpressionRunner { get; set; }

        /// <summary>
        /// GetService resolves services against this dummy thread context.
        /// </summary>
        public VTS2.Base.Runtime.IThreadContext ThreadContext => VTS2.Base.Runtime.DummyThreadContext.Instance;
        public SchemaMapInPlace.Runner SmipRunner { get; set; }
        public ErrorDescrs Errors { get; } = ErrorDescrs.Create(_ => { });
        public DataRecord NestingCtx { get; set; }

        public void Dispose()
        {
        }

        public object GetService(Type serviceType)
        {
          return serviceType.GetServiceH(ThreadContext);
        }
      }
  }
}
