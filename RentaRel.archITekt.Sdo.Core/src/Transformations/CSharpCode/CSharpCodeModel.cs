/*
 * Provides the design-time model, XML data and type definition for C# code transformations.
 * CSharpSdo creates a CSharpCodeModel either empty or from a CSharpCodeData, which stores the user
 * code as CDATA. When the model gets its description, it binds the named data space and compiles
 * the filtered schema into generated code parts. Changes to Code or to those parts are throttled
 * into GenerateCode. GenerateCode appends a design-time proxy and loads the user code as
 * aggregates and errors. That run pulses a second throttled signal that redraws the dependency
 * maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using RentaRel.archITekt.Sdo.Core.Reactive;
using RentaRel.archITekt.Sdo.Core.Services;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators;
using RentaRel.archITekt.Sdo.Core.Transformations.Runtime.Code;
using RentaRel.archITekt.Sdo.Core.Utils;
using RentaRel.Framework.ComponentModel.LocalizedAttributes;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode {
  /// <summary>
  /// Input bag for CSharpAggregateLoader.CompileSchema. Unset selectors default to rejecting every
  /// record as empty and accepting every field as partial.
  /// </summary>
  internal class SchemaCompilationParameters {
    public SchemaSpec Schema { get; set; }
    public SchemaSpec DataSpace { get; set; }

    public Func<FieldSpec, bool> InputFieldSelector { get; set; }
    public Func<RecordSpec, bool> EmptyRecordSelector { get; set; } = AlwaysFalseSelector;
    public Func<FieldSpec, bool> PartialFieldSelector { get; set; } = AlwaysTrueSelector;

    public CompiledSchemaUsage Usage { get; set; }
    public CSharpSdoFileInfo SdoFileInfo { get; set; }
    public CSharpOptions CSharpOptions { get; set; }

    public IReadOnlyCollection<CSharpSdoPropertyInfo> RuntimeAggregates { get; set; } = Array.Empty<CSharpSdoPropertyInfo>();
    public RecordSpec RuntimeOutput { get; set; } = EmptySchema;

    public PathAccessContext AccessContext { get; set; } = PathAccessContext.Empty;

    /// <summary>
    /// One static instance, so every parameter object that keeps the default RuntimeOutput shares
    /// it.
    /// </summary>
    private static readonly SchemaSpec EmptySchema = new SchemaSpec(new RecordSpec()).SetRuntime();

    private static readonly Func<FieldSpec, bool> AlwaysTrueSelector = i => true;
    private static readonly Func<RecordSpec, bool> AlwaysFalseSelector = i => false;
  }

  internal class CSharpSdoFileInfo {
    public string ClassName { get; set; }
    /// <summary>
    /// Joins the data space and, when OutputRecord is not the root, its path names, each passed
    /// through Naming.CSharpIdentifier. For example, data space Sales and output path names Orders,
    /// Lines give "Sales.Orders.Lines" if the identifiers need no change.
    /// </summary>
    public string Namespace => NamespaceBuilder(".").ToString();
    public string DataSpace { get; set; }
    public SchemaPath InputRecord { get; set; }
    public SchemaPath OutputRecord { get; set; }
    public string FullFilePath { get; set; }

    private string NamespaceBuilder(string separator) =>
      string.Join(separator, BaseAndOutputPath(!OutputRecord.IsRoot).Select(Naming.CSharpIdentifier));

    private IEnumerable<string> BaseAndOutputPath(bool includeOutput) {
      var ns = new[] { DataSpace };
      // With includeOutput false, the sequence holds only the data space name.
      return !includeOutput ? ns : ns.Concat(OutputRecord.NamesPath);
    }
  }

  internal static class CSharpSdoFileInfoExtensions {
    public static CSharpSdoFileInfo ToCSharpSdoFileInfo(this SdoDescription description) =>
      new CSharpSdoFileInfo {
        InputRecord = description.InputDataPath,
        OutputRecord = description.OutputPath,
        ClassName = Naming.CSharpIdentifier(description.LocalNameFromFile()),
        DataSpace = description.DataSpace,
        FullFilePath = description.FullFilePath
      };
  }

  internal class CSharpAggregateLoadResult {
    public IReadOnlyCollection<IAggregateData> Aggregates { get; set; }
    public IReadOnlyCollection<string> Errors { get; set; }
    /// <summary>
    /// Reads Errors.Count, so Errors must be set before Success is used.
    /// </summary>
    public bool Success => Errors.Count == 0;
    public MemoryStream Assembly { get; set; }
    public MemoryStream Pdb { get; set; }
  }

  internal class CompiledSchemaSpec {
    public IReadOnlyCollection<CSharpGeneratedCode> GeneratedCode { get; set; }
    public SchemaSpec Schema { get; set; }
    public CompiledSchemaUsage Usage { get; set; }
    public string RuntimeDescriptor { get; set; }
    public string RuntimeClass { get; set; }

    /// <summary>
    /// The clone is shallow, so the copy and the original share Schema and the other members.
    /// GeneratedCode is rebuilt as a new list with the code part at the end, which leaves the
    /// original's parts unchanged. For this reason repeated GenerateCode calls never pile proxy
    /// parts onto _compiledSchema.
    /// </summary>
    public CompiledSchemaSpec WithCodePart(CSharpGeneratedCode code) {
      var result = (CompiledSchemaSpec)MemberwiseClone();
      result.GeneratedCode = GeneratedCode.ConcatOne(code).ToList();
      return result;
    }
  }

  internal class CSharpGeneratedCode {
    public string Name { get; set; }
    public string Code { get; set; }
    public Microsoft.CodeAnalysis.SyntaxTree SyntaxTree { get; set; }
  }

  public class CSharpCodeData : System.Xml.Serialization.IXmlSerializable {
    public string Code {get; set;}

    System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema() => null;
    /// <summary>
    /// Records the wrapper depth, then takes the first Code descendant, trimmed to drop the
    /// newlines WriteXml adds. It skips whatever is left inside the wrapper, and the final Read
    /// steps past the wrapper's end so the next element can be read. Without a Code element, Code
    /// stays null.
    /// </summary>
    void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader) {
      reader.MoveToContent();
      var wrapperDepth = reader.Depth;
      if (reader.ReadToDescendant("Code")) {
        Code = reader.ReadElementContentAsString().Trim();
      }
      while (reader.Depth > wrapperDepth && reader.Read()) { }
      reader.Read();
    }
    void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer) {
      writer.WriteStartElement("Code");
      // Trim in ReadXml also strips any leading or trailing whitespace of the user code itself,
      // not only these added newlines.
      writer.WriteCData(Environment.NewLine + Code + Environment.NewLine);
      writer.WriteEndElement();
    }
  }

  [LocalizedDisplayName("DesignerNameCSharp", typeof(Lang))]
  public class CSharpCodeModel : SdoTransformBase, IWithMetaDescription, IWithErrors, IDisposable {
    public string Code { get => _code; set {
      // The ordinal guard stops an unchanged assignment from raising data-changed and
      // property-changed. Those notifications feed the throttled regeneration.
      if (string.Equals(_code, value, StringComparison.Ordinal)) return;
      _code = value; OnCodeChanged();
      OnPropertyChanged(nameof(Code));
    } }

    public string PartialProxy { get => _partialProxy; private set {
      if (string.Equals(_partialProxy, value, StringComparison.Ordinal)) return;
      _partialProxy = value;
      OnPropertyChanged(nameof(PartialProxy));
    } }

    public IReadOnlyCollection<GeneratedCodePart> GeneratedParts {get => _generatedParts;private set {
      // Equals on the collections compares by reference. CompileDataSpaceSchema always builds a
      // new list, so every schema compile raises the notification.
      if (Equals(_generatedParts, value)) return;
      _generatedParts = value;
      OnPropertyChanged(nameof(GeneratedParts));
    } }

    public string SelectedAggregate {get => _selectedAggregate;set {
      if (string.Equals(_selectedAggregate, value, StringComparison.Ordinal)) return;
      _selectedAggregate = value;
      // Pulses the analysis signal so the dependency map is redrawn around the new selection.
      OnSelectedAggregateChanged();
      OnPropertyChanged(nameof(SelectedAggregate));
    } }

    private readonly CompositeDisposable _subscribers = new CompositeDisposable();
    /// <summary>
    /// Each Pulse pushes true. The 75 ms throttle folds bursts of pulses into one ShowDependencies
    /// call.
    /// </summary>
    private readonly SignalingSource<bool> _analysisSignal = new SignalingSource<bool>(signalValue: true);

    private readonly IDataInteraction _interaction;
    private readonly ISdoSpaceCatalog _sdoSpaces;
    private readonly EventProxy<IDataSpace> _dataSpace;
    private IReadOnlyCollection<GeneratedCodePart> _generatedParts = Array.Empty<GeneratedCodePart>();
    private bool _initialized;

    public CSharpCodeModel(string code, ISdoSpaceCatalog sdoSpaces, IDataInteraction interaction) {
      // The binder and unbinder attach and detach OnDataSpaceChanged on the space held in Value.
      // Dispose sets Value to null.
      _dataSpace = new EventProxy<IDataSpace>(
        binder: i => i.SchemaChanged += OnDataSpaceChanged,
        unbinder: i => i.SchemaChanged -= OnDataSpaceChanged
      );
      // A null code marks a new model, and OnDescriptionSet later fills it from the default
      // template.
      _initialized = code != null;
      Code = code ?? "";

      var changes = ReactiveSource.FromNotifier(this);
      
      // Code and GeneratedParts changes merge into one stream. The 150 ms throttle makes a burst
      // of typing run GenerateCode once. ObserveOn takes SynchronizationContext.Current at
      // construction, so the model must be built where a context is set, and the work runs there.
      changes.Property(i => i.Code)
        .Select(i => true)
        .Merge(changes.Property(i => i.GeneratedParts).Select(i => true))
        .Throttle(TimeSpan.FromMilliseconds(150))
        .ObserveOn(SynchronizationContext.Current)
        .Subscribe(i => GenerateCode())
        .AddToComposite(_subscribers);

      _analysisSignal
        .Throttle(TimeSpan.FromMilliseconds(75))
        .ObserveOn(SynchronizationContext.Current)
        .Subscribe(i => ShowDependencies())
        .AddToComposite(_subscribers);

      _sdoSpaces = sdoSpaces;
      _interaction = interaction;
    }

    private CompiledSchemaSpec _compiledSchema;
    private CSharpAggregateLoadResult _analyzedCode;

    private string _code;

    protected override void OnDescriptionSet() {
      base.OnDescriptionSet();
      // The data space is looked up by the description's name. Binding it must happen before
      // CompileDataSpaceSchema, which returns early without it.
      _dataSpace.Value = _sdoSpaces.Get(Description.DataSpace);
      CompileDataSpaceSchema();

      if (_initialized) return;
      // Setting Code here goes through the setter, so it also starts a throttled regeneration.
      Code = CodeParts.DefaultCode.Replace("$NS$", Namespace).Replace("$CLASS$", ClassName);
      _initialized = true;
    }
    private void OnDataSpaceChanged(object sender, EventArgs e) {
      CompileDataSpaceSchema();
    }

    private string _partialProxy;

    private void OnSelectedAggregateChanged() {
      _analysisSignal.Pulse();
    }

    private void OnCodeChanged() {
      InvokeDataChanged();
    }

    public string ClassName => Naming.CSharpIdentifier(Description.LocalNameFromFile());
    /// <summary>
    /// A root input path gives just the data space. Otherwise the data space and input path names
    /// are joined with dots, e.g. Sales and Orders give "Sales.Orders". This differs from
    /// CSharpSdoFileInfo.Namespace, which is built from the output path.
    /// </summary>
    public string Namespace => Naming.CSharpIdentifier(Description.InputDataPath.IsRoot ? Description.DataSpace : Naming.CSharpIdentifier(Description.DataSpace) + "." + string.Join(".", Description.InputDataPath.NamesPath.Select(Naming.CSharpIdentifier)));

    private void GenerateCode() {
      // Nothing runs until CompileDataSpaceSchema has produced a schema.
      if (_compiledSchema == null) return;
      var userCode = UserCodeLoader.Load(
        new UserCodeInput { UserCode = Code, ClassName = Naming.CSharpIdentifier(ClassName), Namespace = Naming.CSharpIdentifier(Namespace) }
      );

      PartialProxy = DataRecordProxyGenerator.CreateDesignTimeSource(new DesignTimeRecordGeneratorOptions {
        Aggregates = userCode.Aggregates.Where(i => i.AttemptedClrType != null).ToList(),
        TargetNamespace = Namespace,
        ProxyClassName = Naming.ClassNameFor(ClassName, DataSpace, Description.InputDataPath)
      });

      // The proxy is added to a copy, so _compiledSchema stays as compiled from the data space.
      var newCompiledSchema = _compiledSchema.WithCodePart(
        new CSharpGeneratedCode {
          Name = "PartialProxyDesignPart",
          Code = PartialProxy,
          SyntaxTree = CSharp.Parse(PartialProxy, CSharpOptions.Default, "partial")
        }
      );

      _analyzedCode = CSharpAggregateLoader.Load(Code, Description.ToCSharpSdoFileInfo(), newCompiledSchema, CSharpOptions.Default);
      // ToList makes a new instance each time, so the reference check in the AnalysisErrors setter
      // raises ErrorsChanged on every run.
      AnalysisErrors = _analyzedCode.Errors.ToList();
      _analysisSignal.Pulse();
    }

    private string _selectedAggregate;

    private void CompileDataSpaceSchema() {
      if (_dataSpace.Value == null) return;
      // Leaves out technical fields and fields whose SdoFileAnnotation names this same file. The
      // same test is repeated below as the input and partial field selectors.
      var ourSchema = _dataSpace.Value.LoadSchema().Clone().FilterFieldsInPlace(i => !i.IsTechnical && i.GetAnnotation<SdoFileAnnotation>()?.FileName != Description.FullFilePath);
      _compiledSchema = CSharpAggregateLoader.CompileSchema(new SchemaCompilationParameters {
        Schema = ourSchema,
        DataSpace = ourSchema,
        SdoFileInfo = Description.ToCSharpSdoFileInfo(),
        InputFieldSelector = (i) => !i.IsTechnical && i.GetAnnotation<SdoFileAnnotation>()?.FileName != Description.FullFilePath,
        PartialFieldSelector = (i) => !i.IsTechnical && i.GetAnnotation<SdoFileAnnotation>()?.FileName != Description.FullFilePath,
        Usage = CompiledSchemaUsage.Analysis
      });

      // Publishing the parts raises GeneratedParts, which in turn starts GenerateCode through the
      // throttle.
      GeneratedParts = _compiledSchema.GeneratedCode.Select(i => new GeneratedCodePart { Name = i.Name, Code = i.Code }).ToList();
    }

    public MetaData GetMetaDescription() {
      // Returns empty metadata until the first analysis. After that, each aggregate must have
      // exactly one output, since Single throws otherwise.
      if (_analyzedCode == null) return MetaData.Empty();
      return MetaData.Many(_analyzedCode.Aggregates.Select(i => new Data.Aggregate {
        Input = i.Dependencies,
        Type = i.Outputs.Single().OutputDataType,
        Name = i.Outputs.Single().Name,
        Description = i.Description
      }).ToList());
    }

    private void ShowDependencies() {
      if (_analyzedCode == null) {
        _interaction.ShowDependencyMaps(Array.Empty<SdoNodeDescription>(), null);
        return;
      }

      var dependencyMap = _analyzedCode.Aggregates.Select(i => i.ToNodeDescription(Description)).ToList();
      // The selection is matched by its full name under the output path. A name that matches no
      // node counts the same as no selection.
      var fullName = SelectedAggregate == null ? null : AggregatePath.Combine(Description.OutputPath.ToString(), SelectedAggregate);
      var selectedNode = fullName == null ? null : dependencyMap.FirstOrDefault(i => i.Name == fullName);
      // With a match, that node is the only primary and all the others are secondary. Otherwise
      // every node is primary and the secondary set is empty.
      var primarys = selectedNode == null ? ((IReadOnlyCollection<SdoNodeDescription>)dependencyMap, (IReadOnlyCollection<SdoNodeDescription>)Array.Empty<SdoNodeDescription>()) : (new[] { selectedNode }, dependencyMap.Where(i => i.Name != fullName).ToList());
      _interaction.ShowDependencyMaps(primarys.Item1, primarys.Item2);
    }

    public event Action<IEnumerable<ErrorData>> ErrorsChanged;
    IReadOnlyCollection<string> _analysisErrors = Array.Empty<string>();
    public IReadOnlyCollection<string> AnalysisErrors {
      get => _analysisErrors;
      private set {
        if (Equals(_analysisErrors, value)) return;
        _analysisErrors = value;
        OnErrorsChanged();
        OnPropertyChanged(nameof(Errors));
        OnPropertyChanged(nameof(AnalysisErrors));
      }
    }

    /// <summary>
    /// Built from AnalysisErrors on each enumeration, one ErrorData per message.
    /// </summary>
    public IEnumerable<ErrorData> Errors => AnalysisErrors.Select(i => new ErrorData { Message = i});

    IEnumerable<ErrorData> IWithErrors.GetErrors() => Errors;

    /// <summary>
    /// Does nothing, so no element is ever marked.
    /// </summary>
    void IWithErrors.MarkInvalidElement(object tag) { }

    private void OnErrorsChanged() {
      ErrorsChanged?.Invoke(Errors);
    }

    public override void OnActivated() {
      // Redraws the dependency maps when the designer is activated.
      _analysisSignal.Pulse();
    }

    public void Dispose() {
      // Clearing the data space detaches the schema handler first. Disposing the composite then
      // ends both throttled subscriptions.
      _dataSpace.Value = null;
      _subscribers.Dispose();
    }
  }

  public class GeneratedCodePart {
    public string Name { get; set; }
    public string Code { get; set; }
  }

  public class CSharpSdo: SdoTypeDefinition<CSharpCodeData, CSharpCodeModel, CSharpCodeRuntimeFactory> {
    public CSharpSdo(CSharpOptions options) {
      _csharpOptions = options;
    }

    public override CSharpCodeRuntimeFactory BuildRuntimeFactory(ISdoRuntimeResolver resolver) => new CSharpCodeRuntimeFactory(resolver.SpaceCatalog, _csharpOptions);

    /// <summary>
    /// A null code makes the model fill in the default template once its description is set.
    /// </summary>
    public override CSharpCodeModel LoadEmptyModel(ISdoResolver resolver) => new CSharpCodeModel(null, resolver.SpaceCatalog, resolver.DataInteraction);

    public override CSharpCodeModel LoadModelFromDto(CSharpCodeData dto, ISdoResolver resolver) => new CSharpCodeModel(dto.Code, resolver.SpaceCatalog, resolver.DataInteraction);

    /// <summary>
    /// Only Code is saved, so the compiled schema, analysis and selection are rebuilt after
    /// loading.
    /// </summary>
    public override CSharpCodeData SaveToDto(CSharpCodeModel model) => new CSharpCodeData {Code = model.Code };

    private readonly CSharpOptions _csharpOptions;
  }
}
