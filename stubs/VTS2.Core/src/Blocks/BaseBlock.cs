// Stands in for VTS2.Core.Blocks.BaseBlock, the base of every block of a VTS2 package: ports, schema checks, errors and the processing hooks the package runtime calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using VTS2.Base.Data;
using VTS2.Base.Data.Dictionaries;
using VTS2.Base.Data.Map;
using VTS2.Base.Data.Query;
using VTS2.Base.Expression;
using VTS2.Base.Expression.CustomCode;
using VTS2.Base.Expression.TypeSystem;
using VTS2.Core.CustomClass;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks {
  /// <summary>
  /// A block of a package. Its ports are the <see cref="LinkPort"/> fields marked with
  /// <see cref="PortInfoAttribute"/>; the schema leaving an output port named P comes from the
  /// block's method P_GetRecordSchema.
  /// </summary>
  public abstract class BaseBlock : IMappingHost {
    private readonly List<LinkPort> m_ports = new List<LinkPort>();
    private readonly List<string> m_errors = new List<string>();

    protected BaseBlock() {
      Name = GetType().Name;
      foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
        var info = field.GetCustomAttribute<PortInfoAttribute>();
        if (info == null || field.FieldType != typeof(LinkPort)) {
          continue;
        }
        var port = new LinkPort(this, field.Name, info.Direction);
        field.SetValue(this, port);
        m_ports.Add(port);
      }
      ConversionPolicy = new ConversionPolicy();
      ConversionPolicy.NamedPolicy.FillCommonConverters(ConversionPolicy.DefaultPolicy);
    }

    /// <summary>
    /// Gets or sets the block name, unique in its package.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the package the block belongs to.
    /// </summary>
    public PackageContext Package { get; set; }

    /// <summary>
    /// Gets the ports.
    /// </summary>
    public IReadOnlyList<LinkPort> Ports => m_ports;

    /// <summary>
    /// Gets the first input port.
    /// </summary>
    public LinkPort DefaultInputPort => m_ports.FirstOrDefault(i => i.Direction == PortInfoAttribute.IO.Inport);

    /// <summary>
    /// Gets the first output port.
    /// </summary>
    public LinkPort DefaultOutputPort => m_ports.FirstOrDefault(i => i.Direction == PortInfoAttribute.IO.Outport);

    /// <summary>
    /// Gets the errors found by the last schema processing.
    /// </summary>
    public IReadOnlyList<string> Errors => m_errors;

    /// <summary>
    /// Gets whether this block is a clone made for a runtime that may reuse the prototype's
    /// initialization data.
    /// </summary>
    protected bool TryReusePrototypeInitData { get; private set; }

    /// <summary>
    /// Gets the dictionaries the block's maps may read.
    /// </summary>
    protected IDictionaryRepository DictRepo => Package?.Dictionaries;

    /// <summary>
    /// Whether the block only sends records (a data source).
    /// </summary>
    protected internal abstract bool IsInputBlock();

    /// <summary>
    /// Whether the block only receives records (a data sink).
    /// </summary>
    protected internal abstract bool IsOutputBlock();

    /// <summary>
    /// Processes one step for the thread: takes what it needs from its input ports and puts
    /// results on its output ports. False when the block is done.
    /// </summary>
    protected internal abstract bool ProcessData(LinkPort a_caller, QueryRecord a_what, RuntimeThreadContext a_context);

    /// <summary>
    /// Called once before any thread runs.
    /// </summary>
    protected internal virtual void InitProcessing() {
    }

    /// <summary>
    /// Called when a thread starts.
    /// </summary>
    protected internal virtual void InitProcessingThread(RuntimeThreadContext a_context) {
    }

    /// <summary>
    /// Called when a thread ends, with the exception that ended it, if any.
    /// </summary>
    protected internal virtual void EndProcessingThread(Exception a_exception, RuntimeThreadContext a_context) {
    }

    /// <summary>
    /// Checks the block's schema: every output port's schema is computed.
    /// </summary>
    protected internal virtual void ProcessSchema() {
      foreach (var port in m_ports.Where(i => i.Direction == PortInfoAttribute.IO.Outport)) {
        try {
          port.GetRecordSchema();
        } catch (Exception ex) {
          AddError(ex.Message);
        }
      }
    }

    /// <summary>
    /// Called after the block was read from a stored package.
    /// </summary>
    public virtual void AfterDeserialization(PackageContext a_context) {
      Package = a_context;
    }

    /// <summary>
    /// A copy of the block for a runtime; the copy shares the prototype's settings.
    /// </summary>
    protected internal virtual BaseBlock Clone() {
      var clone = (BaseBlock)MemberwiseClone();
      clone.TryReusePrototypeInitData = true;
      return clone;
    }

    /// <summary>
    /// Sets a property's field and marks the package as modified when the value changes.
    /// </summary>
    protected void ModifyProperty<T>(ref T a_field, T a_value, [CallerMemberName] string a_propertyName = null) {
      if (EqualityComparer<T>.Default.Equals(a_field, a_value)) {
        return;
      }
      a_field = a_value;
      Package?.SetModified(this, false);
    }

    /// <summary>
    /// Records a schema error of the block.
    /// </summary>
    protected void AddError(string a_error) {
      m_errors.Add(a_error);
    }

    internal void ClearErrors() {
      m_errors.Clear();
    }

    /// <summary>
    /// Ties a map to this block.
    /// </summary>
    public void FixInBlock(SchemaMapInPlace a_map) {
      a_map.FixInBlock(this);
    }

    /// <summary>
    /// Reports a problem found while mapping data.
    /// </summary>
    protected void MapInPlace_ValidationErrorAdded(object a_sender, ValidationErrorEventArgs a_e) {
      Package?.ReportRuntimeError(this, a_e.Message);
    }

    /// <summary>
    /// Registers the common functions, the package's custom code and the package argument tree
    /// ("ARG") in <paramref name="a_expressionGroup"/>.
    /// </summary>
    public void RegisterCommonFunctionsAndDataTrees(ExpressionGroup a_expressionGroup) {
      a_expressionGroup.RegisterFunctionProvider(string.Empty, new VtsFunctionProvider(typeof(CommonArithOperators), new CommonArithOperators()), (_, __) => new CommonArithOperators());
      a_expressionGroup.RegisterFunctionProvider(string.Empty, new VtsFunctionProvider(typeof(CommonAggregationOperators), CommonAggregationOperators.I), (_, __) => CommonAggregationOperators.I);
      a_expressionGroup.RegisterFunctionProvider(string.Empty, new VtsFunctionProvider(typeof(CommonRecordOperators), CommonRecordOperators.I), (_, __) => CommonRecordOperators.I);
      if (Package == null) {
        return;
      }
      foreach (var reference in Package.CustomCodeReference) {
        var type = reference.ResolveType();
        if (type != null) {
          a_expressionGroup.RegisterFunctionProvider(reference.Name, new VtsFunctionProvider(type, null), (_, __) => null);
        }
      }
      var arguments = Package.CallArgumentsSchema?.RootRecord;
      if (arguments != null) {
        a_expressionGroup.RegisterDataProvider("ARG", _ => arguments);
      }
    }

    internal bool ProduceData(LinkPort a_port, QueryRecord a_what, RuntimeThreadContext a_context) {
      return ProcessData(a_port, a_what, a_context);
    }

    internal T InvokePortMethod<T>(string a_portName, string a_kind) where T : class {
      var method = GetType().GetMethod(a_portName + "_" + a_kind, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      return method?.Invoke(this, null) as T;
    }

    #region IMappingHost

    IDictionaryRepository IMappingHost.DictRepo => DictRepo;

    public ConversionPolicy ConversionPolicy { get; }

    public bool ReportErrorFromDictionaries => false;

    public bool ReportErrorFromParsers => false;

    public bool ControlTypeLengths => false;

    public bool DicKeySensitive => false;

    public bool DicTrimKey => false;

    public bool UseDbConnectionStatistics => false;

    DataRecord IMappingHost.ArgumentsRec => Package?.Arguments;

    public bool IsRtClone => TryReusePrototypeInitData;

    #endregion

    public override string ToString() => Name;
  }

  /// <summary>
  /// One processing thread of a running package.
  /// </summary>
  public class RuntimeThreadContext : Base.Runtime.IThreadContext {
    private static int s_counter;

    public RuntimeThreadContext(PackageContext a_package) {
      Package = a_package;
      Id = System.Threading.Interlocked.Increment(ref s_counter);
    }

    /// <summary>
    /// Gets the thread number.
    /// </summary>
    public int Id { get; }

    /// <summary>
    /// Gets the running package.
    /// </summary>
    public PackageContext Package { get; }

    public object GetService(Type a_serviceType) => a_serviceType.IsInstanceOfType(Package) ? Package : null;

    public override string ToString() => "Thread " + Id;
  }

  /// <summary>
  /// Data a block keeps for each processing thread.
  /// </summary>
  public class BlockRunner<TBlock> : IDisposable where TBlock : BaseBlock {
    /// <summary>
    /// Gets the block.
    /// </summary>
    public TBlock Block { get; internal set; }

    /// <summary>
    /// Gets the thread.
    /// </summary>
    public RuntimeThreadContext Context { get; internal set; }

    public DataRecord InputRecord { get; set; }

    public ExpressionGroupRunner ExpressionRunner { get; set; }

    public Base.Runtime.IThreadContext ThreadContext => (Base.Runtime.IThreadContext)Context ?? Base.Runtime.DummyThreadContext.Instance;

    public SchemaMapInPlace.Runner SmipRunner { get; set; }

    public ErrorDescrs Errors { get; } = ErrorDescrs.Create(_ => { });

    public DataRecord NestingCtx { get; set; }

    public virtual object GetService(Type a_serviceType) => ThreadContext.GetService(a_serviceType);

    public virtual void Dispose() {
    }
  }

  /// <summary>
  /// The per-thread data of a block, made on first use.
  /// </summary>
  public class ThreadDataStore<TData, TBlock> where TData : BlockRunner<TBlock>, new() where TBlock : BaseBlock {
    private readonly Dictionary<RuntimeThreadContext, TData> m_data = new Dictionary<RuntimeThreadContext, TData>();
    private readonly TBlock m_block;

    public ThreadDataStore(TBlock a_block) {
      m_block = a_block;
    }

    /// <summary>
    /// Gets the data of the thread <paramref name="a_context"/>.
    /// </summary>
    public TData this[RuntimeThreadContext a_context] {
      get {
        lock (m_data) {
          TData data;
          if (!m_data.TryGetValue(a_context, out data)) {
            data = new TData { Block = m_block, Context = a_context };
            m_data.Add(a_context, data);
          }
          return data;
        }
      }
    }
  }
}
