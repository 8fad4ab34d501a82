// Stands in for VTS2.Base.Data.Map.SchemaMapInPlace, the VTS2 "map in place": a list of schema operations applied to a record schema and, at run time, to the records shaped by it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VTS2.Base.Data.CalcLang;
using VTS2.Base.Data.Dictionaries;
using VTS2.Base.Data.Map.Operations;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Expression;
using VTS2.Base.Expression.TypeSystem;
using VTS2.Base.Runtime;

namespace VTS2.Base.Data.Map {
  /// <summary>
  /// What a map needs from the block (or other host) it works in.
  /// </summary>
  public interface IMappingHost {
    IDictionaryRepository DictRepo { get; }

    ConversionPolicy ConversionPolicy { get; }

    bool ReportErrorFromDictionaries { get; }

    bool ReportErrorFromParsers { get; }

    bool ControlTypeLengths { get; }

    bool DicKeySensitive { get; }

    bool DicTrimKey { get; }

    bool UseDbConnectionStatistics { get; }

    DataRecord ArgumentsRec { get; }

    bool IsRtClone { get; }

    /// <summary>
    /// Registers the functions and data trees expressions of the host may use.
    /// </summary>
    void RegisterCommonFunctionsAndDataTrees(ExpressionGroup a_expressionGroup);
  }

  /// <summary>
  /// A problem found while mapping data.
  /// </summary>
  public class ValidationErrorEventArgs : EventArgs {
    public ValidationErrorEventArgs(string a_message) {
      Message = a_message;
    }

    public string Message { get; }
  }

  /// <summary>
  /// A list of schema operations applied, in order, to a record schema and to its data.
  /// </summary>
  [Serializable]
  public partial class SchemaMapInPlace {
    private ObservableCollection<SimpleSchemaOperation> m_operations = new ObservableCollection<SimpleSchemaOperation>();

    public SchemaMapInPlace() {
      m_operations.CollectionChanged += OnOperationsChanged;
    }

    /// <summary>
    /// A map whose operations may add to <paramref name="a_schema"/>.
    /// </summary>
    public SchemaMapInPlace(SchemaSpec a_schema) : this() {
      Schema = a_schema;
    }

    /// <summary>
    /// Gets the schema the map was made with.
    /// </summary>
    public SchemaSpec Schema { get; }

    /// <summary>
    /// Gets the host the map works in.
    /// </summary>
    public IMappingHost Host { get; private set; }

    /// <summary>
    /// Gets or sets the operations.
    /// </summary>
    public ObservableCollection<SimpleSchemaOperation> Operations {
      get { return m_operations; }
      set {
        m_operations.CollectionChanged -= OnOperationsChanged;
        m_operations = value ?? new ObservableCollection<SimpleSchemaOperation>();
        m_operations.CollectionChanged += OnOperationsChanged;
        OnModified();
      }
    }

    /// <summary>
    /// Raised when the operations change.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler Modified;

    /// <summary>
    /// Raised after each operation is applied by <see cref="EvalSchema"/>.
    /// </summary>
    [field: NonSerialized]
    public event Action<SchemaSpec, SimpleSchemaOperation> EvalStepApplied;

    /// <summary>
    /// Ties the map to the host it works in.
    /// </summary>
    public void FixInBlock(IMappingHost a_host) {
      Host = a_host;
    }

    /// <summary>
    /// Adds an operation at the end.
    /// </summary>
    public void AddOperation(SimpleSchemaOperation a_operation) {
      m_operations.Add(a_operation);
    }

    /// <summary>
    /// Moves <paramref name="a_operations"/> by <paramref name="a_delta"/> places (negative is up).
    /// </summary>
    public void MoveOperations(List<SimpleSchemaOperation> a_operations, int a_delta) {
      foreach (var operation in a_operations) {
        var index = m_operations.IndexOf(operation);
        var target = Math.Max(0, Math.Min(m_operations.Count - 1, index + a_delta));
        m_operations.Move(index, target);
      }
    }

    /// <summary>
    /// A copy with copies of the operations.
    /// </summary>
    public SchemaMapInPlace Clone() {
      var clone = new SchemaMapInPlace(Schema?.Clone());
      clone.Operations = new ObservableCollection<SimpleSchemaOperation>(m_operations.Select(i => i.CloneOperation()));
      clone.Host = Host;
      return clone;
    }

    /// <summary>
    /// The schema after the operations, applied to a copy of <paramref name="a_input"/>; problems
    /// go to <paramref name="a_errors"/>. <paramref name="a_initialApplyToInput"/> applies the
    /// operations to the input itself instead of a copy.
    /// </summary>
    public SchemaSpec EvalSchema(bool initialApplyToInput, IRootedBso a_input, List<SchemaError> a_errors, bool runtime = false) {
      var input = a_input as RecordSpec ?? throw new ArgumentException("The input schema must be a record.", nameof(a_input));
      SchemaSpec schema;
      if (initialApplyToInput) {
        schema = input.Schema ?? new SchemaSpec(input);
      } else {
        schema = new SchemaSpec();
        schema.RootRecord = input.Clone(schema, false, true, true);
      }
      foreach (var operation in m_operations) {
        var before = a_errors.Count;
        operation.ApplySchema(schema.RootRecord, a_errors);
        if (a_errors.Count == before) {
          EvalStepApplied?.Invoke(schema, operation);
        }
      }
      if (runtime) {
        schema.SetRuntime();
      }
      return schema;
    }

    /// <summary>
    /// Maps the input record of <paramref name="a_threadData"/> with its thread's runner.
    /// </summary>
    public DataRecord EvalData(IMappingThreadData a_threadData) {
      var runner = a_threadData.SmipRunner ?? throw new InvalidOperationException("The mapping thread was not initialized.");
      return runner.EvalData(a_threadData);
    }

    private void OnOperationsChanged(object a_sender, EventArgs a_e) => OnModified();

    private void OnModified() => Modified?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// The per-thread data a map runs with.
    /// </summary>
    public interface IMappingThreadData : IServiceProvider, IDisposable {
      DataRecord InputRecord { get; set; }

      ExpressionGroupRunner ExpressionRunner { get; set; }

      IThreadContext ThreadContext { get; }

      Runner SmipRunner { get; }

      ErrorDescrs Errors { get; }
    }

    /// <summary>
    /// Runs a map on the data of one thread.
    /// </summary>
    public class Runner {
      private readonly SchemaMapInPlace m_map;
      private readonly EventHandler<ValidationErrorEventArgs> m_onError;
      private readonly List<SimpleSchemaOperation> m_operations;
      private MapDataContext m_context;

      public Runner(SchemaMapInPlace a_map, IMappingThreadData a_threadData, EventHandler<ValidationErrorEventArgs> a_onError, IDictionaryRepository a_dictionaries = null) {
        m_map = a_map;
        m_onError = a_onError;
        m_operations = a_map.Operations.ToList();
        Dictionaries = a_dictionaries;
      }

      /// <summary>
      /// Gets the dictionaries the map may read.
      /// </summary>
      public IDictionaryRepository Dictionaries { get; }

      /// <summary>
      /// Maps the thread's input record in place and returns it.
      /// </summary>
      public DataRecord EvalData(IMappingThreadData a_threadData) {
        var record = a_threadData.InputRecord;
        if (record == null || m_operations.Count == 0) {
          return record;
        }
        if (m_context == null) {
          var errors = new List<SchemaError>();
          var schema = m_map.EvalSchema(false, (RecordSpec)record.RecordSpec, errors, true);
          m_context = new MapDataContext(schema.RootRecord, m_map.Host);
        }
        foreach (var operation in m_operations) {
          try {
            operation.ApplyData(record, m_context);
          } catch (Exception ex) {
            a_threadData.Errors?.Add(ex.Message);
            m_onError?.Invoke(m_map, new ValidationErrorEventArgs(ex.Message));
          }
        }
        return record;
      }
    }
  }

  /// <summary>
  /// What map operations read while changing data: the schema after the map, and expressions
  /// evaluated in its records.
  /// </summary>
  public class MapDataContext {
    private readonly Dictionary<Tuple<RecordSpec, string>, ValueExpressionRunner> m_expressions = new Dictionary<Tuple<RecordSpec, string>, ValueExpressionRunner>();
    private readonly IMappingHost m_host;

    public MapDataContext(RecordSpec a_schema, IMappingHost a_host) {
      Schema = a_schema;
      m_host = a_host;
    }

    /// <summary>
    /// Gets the root record of the schema after the map.
    /// </summary>
    public RecordSpec Schema { get; }

    /// <summary>
    /// The data records under <paramref name="a_root"/> shaped by <paramref name="a_spec"/>.
    /// </summary>
    public IEnumerable<DataRecord> RecordsOf(DataRecord a_root, RecordSpec a_spec) {
      return new PathResolver(Schema, a_spec.PathFromRoot()).ResolveRecords(a_root);
    }

    /// <summary>
    /// The value of <paramref name="a_field"/> seen from <paramref name="a_record"/> (shaped by <paramref name="a_recordSpec"/>).
    /// </summary>
    public object ReadField(DataRecord a_record, RecordSpec a_recordSpec, FieldSpec a_field) {
      var records = new PathResolver(a_recordSpec, a_field.ParentRecord.PathFrom(a_recordSpec)).ResolveRecords(a_record);
      return records.Select(i => i[a_field.Idx]).FirstOrDefault();
    }

    /// <summary>
    /// The value of <paramref name="a_expression"/> evaluated in <paramref name="a_record"/>.
    /// </summary>
    public object Evaluate(string a_expression, RecordSpec a_recordSpec, DataRecord a_record) {
      var key = Tuple.Create(a_recordSpec, a_expression);
      ValueExpressionRunner runner;
      if (!m_expressions.TryGetValue(key, out runner)) {
        var group = new ExpressionGroup();
        m_host?.RegisterCommonFunctionsAndDataTrees(group);
        group.RegisterDataProvider(string.Empty, _ => a_recordSpec);
        var expression = group.CreateExpression();
        if (!expression.Parse(a_expression)) {
          throw new CalcSyntaxException(string.Join("; ", expression.Errors.Select(i => i.Message)), 0);
        }
        expression.EvalSchema(true, true);
        runner = expression.CreateRunner(group.CreateGroupRunner(m_host));
        m_expressions.Add(key, runner);
      }
      return runner.EvalData(a_record);
    }
  }
}
