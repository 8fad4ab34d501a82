/*
 * Keeps the editable state of a decision table transform: key trees along the top and left axes,
 * their column headers, the value cells and the layout sizes. Property and collection changes from
 * any nested item feed signals. Each signal is throttled and delivered on the
 * SynchronizationContext captured at construction. Those handlers re-run aggregate analysis,
 * refresh key flags, redraw dependency maps and snapshot the table as XML onto an undo stack.
 * Commands from the view change state inside WithoutNotification so that automatic change
 * detection stays quiet, then report a single data change afterwards. Dispose ends every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Reactive;
using RentaRel.archITekt.Sdo.Core.Services;
using RentaRel.archITekt.Sdo.Core.Utils;
using RentaRel.Framework.ComponentModel.LocalizedAttributes;
using VTS2.Base.Data;
using FormulaEditContex = RentaRel.archITekt.Sdo.Core.Services.IEditFormulaContext;

namespace RentaRel.archITekt.Sdo.Core.Transformations
{
    [LocalizedDisplayName("DesignerNameTable", typeof(Lang))]
    public class DecisionTableModel : SdoTransformBase, IWithMetaDescription, IWithErrors, IDisposable
    {
        /// <summary>
        /// Formula edit session returned by _interaction.EditFormula for the selected cell. It is
        /// cleared when the selection changes, flushed before errors are collected, and re-rooted
        /// when the description changes.
        /// </summary>
        private FormulaEditContex _currentEdit;

        private readonly IDataInteraction _interaction;
        private readonly SchemaProvidingTableAnalyzer _analyzer;
        /// <summary>
        /// XML snapshots pushed by RememberState, with the current state on top. Undo pops the top
        /// and re-applies the one below it.
        /// </summary>
        private readonly Stack<string> _historyStack = new Stack<string>();
        private readonly CompositeDisposable _rxDisposables = new CompositeDisposable();
        /// <summary>
        /// Pulses on these three sources are coalesced by the throttles set up in the constructor:
        /// 100 ms for analysis, 50 ms for key flags and 150 ms for the full dependency map.
        /// </summary>
        private readonly SignalingSource<bool> _autoAnalysisSignal = new SignalingSource<bool>(true);
        private readonly SignalingSource<bool> _updateKeysSignal = new SignalingSource<bool>(true);
        private readonly SignalingSource<bool> _showDependenciesSignal = new SignalingSource<bool>(true);
        /// <summary>
        /// Pulses the "data" query only while DataReady is true. Its Enabled flag is the switch
        /// that WithoutNotification turns off, and it stays off until the constructor ends.
        /// </summary>
        private readonly SwitchableCallback _onDataChange;
        /// <summary>
        /// Set by Dispose and checked in OnSelectedKeysChanged, so a key selection arriving after
        /// disposal does nothing.
        /// </summary>
        private bool _disposed;

        private bool _isMultiOutput;
        private IReadOnlyList<ErrorData> _analysisErrors = Array.Empty<ErrorData>();
        private DecisionValue _selectedItem;
        private IList<DecisionValue> _selectedItems;
        private IList<DecisionKey> _selectedKeys;
        private string _aggregateDescription;
        private AggregateDataTypeInfo? _tableDataType;
        private AggregateDataTypeInfo? _inferredTableDataType;
        private double _cellWidth = TableDefaults.CellWidth;
        private double _cellHeight = TableDefaults.CellHeight;
        private double _minCellWidth = TableDefaults.MinCellWidth;
        private double _minCellHeight = TableDefaults.MinCellHeight;
        private double _headerHeight = TableDefaults.HeaderHeight;
        private double _verticalHeaderWidth = TableDefaults.VerticalHeaderWidth;
        private double _horizontalHeaderWidth = TableDefaults.HorizontalHeaderWidth;
        /// <summary>
        /// Zoom is not among the properties merged into change detection, so changing it neither
        /// snapshots state nor raises a data change.
        /// </summary>
        private double _Zoom = 1;
        private bool _dataReady;

        /// <summary>
        /// True when any header has the Output role. RunAnalysis then writes inferred types per key
        /// instead of one table-wide type, and ItemToFormulaData takes the required type from the
        /// cell's keys.
        /// </summary>
        public bool IsMultiOutput
        {
            get => _isMultiOutput;
            private set
            {
                if (_isMultiOutput == value)
                    return;
                _isMultiOutput = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ObservableCollections, so RebindEvents can subscribe to them. LeftKeys and TopKeys hold
        /// tree roots, and AllKeys flattens them with YieldAll.
        /// </summary>
        public IList<DecisionKeyHeader> LeftKeyNames { get; } = new ObservableCollection<DecisionKeyHeader>();
        public IList<DecisionKeyHeader> TopKeyNames { get; } = new ObservableCollection<DecisionKeyHeader>();
        public IList<DecisionKey> LeftKeys { get; } = new ObservableCollection<DecisionKey>();
        public IList<DecisionKey> TopKeys { get; } = new ObservableCollection<DecisionKey>();
        public IList<DecisionValue> Items { get; } = new ObservableCollection<DecisionValue>();

        /// <summary>
        /// The order matters. Change detection is built while still disabled, the data is loaded,
        /// handlers are attached, and the loaded state becomes the first undo snapshot. Only then
        /// is notification enabled, so loading is never reported as a user change.
        /// </summary>
        public DecisionTableModel(TableFormData data, IDataInteraction interaction, SchemaProvidingTableAnalyzer analyzer)
        {
            _interaction = interaction;
            _analyzer = analyzer;

            Undo = new Command(ExecuteUndo);
            // Each command runs its action with notification suppressed and then raises one data
            // change. For BindPathToKey the change is raised only when the binding was accepted.
            BindPathToKeyName = new Command<DataPathBinding>(i => WithPostNotification(() => BindPathToKey(i)));
            BindPathToKeyValue = new Command<DataPathBinding>(i => WithPostNotification(() => BindPathToValue(i)));
            MarkAsOutput = new Command<DecisionKeyHeader>(i => WithPostNotification(() => MarkKeyAsOutput(i)));
            MarkAsTemplate = new Command<DecisionKeyHeader>(i => WithPostNotification(() => MarkKeyAsTemplate(i)));
            MarkAsIgnored = new Command<DecisionKeyHeader>(i => WithPostNotification(() => MarkKeyAsRole(i, KeyRole.Ignored)));
            _onDataChange = SetupChangeDetection();
            // These commands only request a change check. The check is dropped while notification
            // is disabled or DataReady is false.
            DecisionKeyDataSet = new Command(() => _onDataChange.Execute());
            DecisionHeaderDataSet = new Command(() => _onDataChange.Execute());
            // Flags the selected cell as edited. Without one, the first of the selected keys is
            // flagged instead.
            EditSelected = new Command(() => {
                if (SelectedItem != null)
                    SelectedItem.IsEdited = true;
                else
                {
                    var selected = SelectedKeys?.FirstOrDefault();
                    if (selected != null)
                        selected.IsEdited = true;
                }
            });
            // Re-opening the editor when CanEdit changes rebuilds the setter callback, which
            // EditCurrentFormula passes only while CanEdit is true.
            CanEditChanged += (_, __) => EditCurrentFormula();
            EditCommited = new Command(EditCurrentFormula);

            // With null data the table starts empty, and the constructor still records that empty
            // state as the undo baseline.
            if (data != null)
                ApplyData(data);
            RebindEvents();
            RememberState();
            _onDataChange.Enabled = true;

            // ObserveOn brings each throttled pulse back to the context current at construction,
            // so analysis results are written on that thread.
            _rxDisposables.Add(_autoAnalysisSignal.Throttle(TimeSpan.FromMilliseconds(100)).ObserveOn(SynchronizationContext.Current).Subscribe(i => RunAnalysis(true)));
            _rxDisposables.Add(_showDependenciesSignal.Throttle(TimeSpan.FromMilliseconds(150)).ObserveOn(SynchronizationContext.Current).Subscribe(i => ShowAllDependencies()));
            _rxDisposables.Add(_updateKeysSignal.Throttle(TimeSpan.FromMilliseconds(50)).ObserveOn(SynchronizationContext.Current).Subscribe(i => UpdateKeyTypes()));

            var model = ReactiveSource.FromNotifier(this);
            // Any change to SelectedItems or SelectedKeys counts as a trigger. Bursts within 250
            // ms collapse into one DisplayDependencies call.
            var triggers = model.Property(i => i.SelectedItems).Select(i => true).Merge(model.Property(i => i.SelectedKeys).Select(i => true));
            _rxDisposables.Add(triggers.Throttle(TimeSpan.FromMilliseconds(250)).ObserveOn(SynchronizationContext.Current).Subscribe(i => DisplayDependencies()));
        }

        /// <summary>
        /// Two kinds of query share one throttle. A "data" query waits on a zero-length timer, so
        /// it fires right after the burst it belongs to. A "sizing" query waits 1.5 s, and any
        /// newer query restarts the wait. For example, five CellWidth changes 200 ms apart give one
        /// CheckChanges call 1.5 s after the last one.
        /// </summary>
        private SwitchableCallback SetupChangeDetection()
        {
            var dataChange = ReactiveSource.Signal<string>("data");
            var model = ReactiveSource.FromNotifier(this);
            var resizeQueries = model.Property(i => i.CellHeight)
                .Merge(model.Property(i => i.CellWidth))
                .Merge(model.Property(i => i.HeaderHeight))
                .Merge(model.Property(i => i.VerticalHeaderWidth))
                .Merge(model.Property(i => i.HorizontalHeaderWidth))
                .Select(i => "sizing");
            var queries = dataChange.Merge(resizeQueries);
            var zoomTimer = Observable.Timer(TimeSpan.FromSeconds(1.5));
            var dataTimer = Observable.Timer(TimeSpan.Zero);
            var trigger = queries.Throttle(i => i == "data" ? dataTimer : zoomTimer);
            _rxDisposables.Add(trigger.ObserveOn(SynchronizationContext.Current).Subscribe(i => CheckChanges()));

            // The returned callback is the only way in to the "data" query. Pulses are dropped
            // while DataReady is false, which keeps ApplyData's own property writes from counting
            // as changes.
            return new SwitchableCallback(() =>
            {
                if (DataReady)
                    dataChange.Pulse();
            })
            {Enabled = false};
        }

        /// <summary>
        /// Computes the table's aggregates on the thread pool and shows their dependency maps
        /// without any exclusion list. Nothing is shown when there are no aggregates or no
        /// Description.
        /// </summary>
        private async void ShowAllDependencies()
        {
            if (Description == null)
                return;
            var aggregates = await Task.Run(() => this.FindAggregates().Aggregates);
            if (aggregates.Count > 0)
                _interaction.ShowDependencyMaps(aggregates.Select(i => i.ToNodeDescription(Description)).ToList(), null);
        }

        /// <summary>
        /// Rebuilds all state from the DTO. DataReady is false for the duration, so the size and
        /// type setters do not pulse change detection. Setting it back to true at the end calls
        /// _onDataChange once. That call produces a pulse only if notification is enabled, which is
        /// not the case during construction or inside ExecuteUndo.
        /// </summary>
        private void ApplyData(TableFormData data)
        {
            DataReady = false;
            SelectedItem = null;
            TopKeys.Clear();
            LeftKeys.Clear();
            TopKeyNames.Clear();
            LeftKeyNames.Clear();
            Items.Clear();
            // Tree nodes look up their key values by Id. ToDictionary throws on a repeated Id.
            var keyValues = data.Keys.ToDictionary(i => i.Id);
            TopKeys.AddRange(data.HorizontalTree.Select(i => i.ToDecisionKey(keyValues)));
            LeftKeys.AddRange(data.VerticalTree.Select(i => i.ToDecisionKey(keyValues)));
            // Every node of both trees is indexed by Id, so cells can refer to keys on either
            // axis. An Id used in both trees makes ToDictionary throw.
            var decisionKeys =
                TopKeys.Concat(LeftKeys)
                    .SelectMany(i => i.YieldAll())
                    .ToDictionary(i => i.Id);
            TopKeyNames.AddRange(data.HorizontalKeys.Select(i => i.ToDecisionKeyHeader()));
            LeftKeyNames.AddRange(data.VerticalKeys.Select(i => i.ToDecisionKeyHeader()));
            Items.AddRange(data.Elements.Select(i => i.ToDecisionValue(decisionKeys)).FilterDuplicates());
            // Each stored size passes through MathUtils.FirstPositive together with the matching
            // TableDefaults value.
            CellWidth = MathUtils.FirstPositive(data.CellWidth, TableDefaults.CellWidth);
            CellHeight = MathUtils.FirstPositive(data.CellHeight, TableDefaults.CellHeight);
            HeaderHeight = MathUtils.FirstPositive(data.HeaderHeight, TableDefaults.HeaderHeight);
            VerticalHeaderWidth = MathUtils.FirstPositive(data.VerticalHeaderWidth, TableDefaults.VerticalHeaderWidth);
            HorizontalHeaderWidth = MathUtils.FirstPositive(data.HorizontalHeaderWidth, TableDefaults.HorizontalHeaderWidth);
            TableDataType = data.TableDataType;
            AggregateDescription = data.Description;
            // Derived from the headers rather than stored in the DTO, so the Output role alone
            // decides the analysis mode after loading.
            IsMultiOutput = AllHeaders.Any(i => i.Role == KeyRole.Output);
            // Key flags and analysis run here directly, because the throttled signals would only
            // fire after DataReady is already true.
            UpdateKeyTypes();
            RunAnalysis(true);
            DataReady = true;
            _showDependenciesSignal.Pulse();
        }

        /// <summary>
        /// Left items come before top items. AllKeys also yields the nested children of each root.
        /// </summary>
        private IEnumerable<DecisionKeyHeader> AllHeaders => LeftKeyNames.Concat(TopKeyNames);
        private IEnumerable<DecisionKey> AllKeys => LeftKeys.Concat(TopKeys).SelectMany(i => i.YieldAll());

        /// <summary>
        /// RunAnalysis always assigns a freshly built list, so this setter fires on every analysis.
        /// RunAnalysis then calls OnAnalysisErrorsChanged once more.
        /// </summary>
        public IReadOnlyList<ErrorData> AnalysisErrors
        {
            get { return _analysisErrors; }
            private set
            {
                if (Equals(_analysisErrors, value)) return;
                _analysisErrors = value;
                OnAnalysisErrorsChanged();
                OnPropertyChanged();
            }
        }

        private void OnAnalysisErrorsChanged()
        {
            ErrorsChanged?.Invoke(AnalysisErrors);
        }

        /// <summary>
        /// Flushes pending editor text into the cell first. RunAnalysis(false) never reaches an
        /// await, so AnalysisErrors is current when it is returned. CheckChanges also records any
        /// unsaved edit.
        /// </summary>
        IEnumerable<ErrorData> IWithErrors.GetErrors()
        {
            _currentEdit?.Flush();
            RunAnalysis(false);
            CheckChanges();
            return AnalysisErrors;
        }

        void IWithErrors.MarkInvalidElement(object tag)
        {
        }

        public event Action<IEnumerable<ErrorData>> ErrorsChanged;

        public ICommand MarkAsOutput { get; }
        public ICommand DecisionKeyDataSet { get; }
        public ICommand DecisionHeaderDataSet { get; }
        public ICommand MarkAsTemplate { get; }
        public ICommand MarkAsIgnored { get; }
        public ICommand BindPathToKeyName { get; }

        public ICommand BindPathToKeyValue { get; }

        public ICommand EditSelected { get; }

        /// <summary>
        /// The change handler runs before PropertyChanged, so listeners see the key selection
        /// already cleared and the editor already switched.
        /// </summary>
        public DecisionValue SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                OnSelectedItemChanged();
                OnPropertyChanged();
            }
        }

        public IList<DecisionValue> SelectedItems
        {
            get => _selectedItems;
            set
            {
                if (Equals(_selectedItems, value))
                    return;
                _selectedItems = value;
                OnSelectedItemsChanged();
                OnPropertyChanged();
            }
        }

        public IList<DecisionKey> SelectedKeys
        {
            get => _selectedKeys;
            set
            {
                if (Equals(_selectedKeys, value))
                    return;
                _selectedKeys = value;
                OnSelectedKeysChanged();
                OnPropertyChanged();
            }
        }

        public ICommand EditCommited { get; }

        /// <summary>
        /// Compared ordinally, so a change of case alone counts as a change.
        /// </summary>
        public string AggregateDescription
        {
            get => _aggregateDescription;
            set
            {
                if (string.Equals(_aggregateDescription, value, StringComparison.Ordinal))
                    return;
                _aggregateDescription = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new declared type pulses re-analysis and reports a data change, which is dropped while
        /// DataReady is false.
        /// </summary>
        public AggregateDataTypeInfo? TableDataType
        {
            get => _tableDataType;
            set
            {
                if (Equals(_tableDataType, value))
                    return;
                _tableDataType = value;
                OnTableDataTypeChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Written by RunAnalysis in single-output mode from the first aggregate's runtime type.
        /// </summary>
        public AggregateDataTypeInfo? InferredTableDataType
        {
            get => _inferredTableDataType;
            private set
            {
                if (_inferredTableDataType == value)
                    return;
                _inferredTableDataType = value;
                OnPropertyChanged();
            }
        }

        private void OnTableDataTypeChanged()
        {
            _autoAnalysisSignal.Pulse();
            _onDataChange.Execute();
        }

        /// <summary>
        /// CellWidth, CellHeight, HeaderHeight, VerticalHeaderWidth and HorizontalHeaderWidth feed
        /// the 1.5 s sizing query. MinCellWidth and MinCellHeight do not.
        /// </summary>
        public double CellWidth
        {
            get => _cellWidth;
            set
            {
                if (_cellWidth == value)
                    return;
                _cellWidth = value;
                OnPropertyChanged();
            }
        }

        public double CellHeight
        {
            get => _cellHeight;
            set
            {
                if (_cellHeight == value)
                    return;
                _cellHeight = value;
                OnPropertyChanged();
            }
        }

        public double MinCellWidth
        {
            get => _minCellWidth;
            set
            {
                if (_minCellWidth == value)
                    return;
                _minCellWidth = value;
                OnPropertyChanged();
            }
        }

        public double MinCellHeight
        {
            get => _minCellHeight;
            set
            {
                if (_minCellHeight == value)
                    return;
                _minCellHeight = value;
                OnPropertyChanged();
            }
        }

        public double HeaderHeight
        {
            get => _headerHeight;
            set
            {
                if (_headerHeight == value)
                    return;
                _headerHeight = value;
                OnPropertyChanged();
            }
        }

        public double VerticalHeaderWidth
        {
            get => _verticalHeaderWidth;
            set
            {
                if (_verticalHeaderWidth == value)
                    return;
                _verticalHeaderWidth = value;
                OnPropertyChanged();
            }
        }

        public double HorizontalHeaderWidth
        {
            get => _horizontalHeaderWidth;
            set
            {
                if (_horizontalHeaderWidth == value)
                    return;
                _horizontalHeaderWidth = value;
                OnPropertyChanged();
            }
        }

        public double Zoom
        {
            get => _Zoom;
            set
            {
                if (_Zoom == value)
                    return;
                _Zoom = value;
                OnPropertyChanged();
            }
        }

        public ICommand Undo { get; }

        /// <summary>
        /// Gates both CheckChanges and the "data" pulse. ApplyData holds it false while the
        /// collections are half rebuilt.
        /// </summary>
        public bool DataReady
        {
            get => _dataReady;
            set
            {
                if (_dataReady == value)
                    return;
                _dataReady = value;
                OnDataReadyChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Receives PropertyChanged from every nested header, key and cell. Changes named "Errors"
        /// are skipped because RunAnalysis itself writes key errors, and reacting to those writes
        /// would pulse analysis again.
        /// </summary>
        private void OnDataChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Errors")
                return; 
            _autoAnalysisSignal.Pulse();
            _updateKeysSignal.Pulse();
            _onDataChange.Execute();
        }

        /// <summary>
        /// Marks each key as an aggregate name or a template value by membership in the key sets
        /// that TableAnalysis finds for the Output and Template roles. It does nothing without a
        /// Description.
        /// </summary>
        private void UpdateKeyTypes()
        {
            if (Description == null)
                return;
            var context = this.ToTableAnalysisContext(Description.AsSingleAggregate());
            var outputs = TableAnalysis.FindAggregateKeys(context, KeyRole.Output).ToHashSet();
            var templates = TableAnalysis.FindAggregateKeys(context, KeyRole.Template).ToHashSet();
            foreach (var key in AllKeys)
            {
                key.IsAggregateName = outputs.Contains(key);
                key.IsTemplateValue = templates.Contains(key);
            }
        }

        private void OnDataReadyChanged()
        {
            _onDataChange.Execute();
        }

        /// <summary>
        /// Drops the old edit session, clears the key selection when a cell is chosen, and resets
        /// IsEdited on every cell. It then opens the editor for the new cell, or cancels any edit
        /// when nothing is selected.
        /// </summary>
        private void OnSelectedItemChanged()
        {
            _currentEdit = null;
            if (SelectedItem != null)
                SelectedKeys = null;
            foreach (var item in Items)
                item.IsEdited = false;
            if (SelectedItem != null)
                EditCurrentFormula();
            else
                _interaction.CancelOngoingEdit();
        }

        /// <summary>
        /// The selected item is captured before the await, so a schema lookup that finishes late
        /// still edits the cell that was selected when it started.
        /// </summary>
        private async void EditCurrentFormula()
        {
            var selectedItem = SelectedItem;
            if (selectedItem == null)
                // Using the dependnecy map you can select a non-template item that should not be editable.
                return;
            var additionalSchema = await Task.Run(() => FindAggregatesAsSchema(Description.AsSingleAggregate()));
            var context = new FormulaSchemaContext()
            {
                FieldsFilter = i => i.GetAnnotation<SdoFileAnnotation>()?.FileName != Description.FullFilePath,
                AdditionalSchema = additionalSchema
            };
            try
            {
                // A null setter is passed when CanEdit is false, which gives a read-only view of
                // the formula.
                _currentEdit = _interaction.EditFormula(ItemToFormulaData(selectedItem),
                    CanEdit ? i => selectedItem.TypedValue = i : (Action<string>)null, context);
            }
            catch (InvalidOperationException)
            {
                // Formula could not be parsed
            }
        }

        /// <summary>
        /// Only the first selected key counts. It always clears SelectedItem, which cancels any
        /// formula edit. Aggregate info opens only for keys flagged IsAggregateName by
        /// UpdateKeyTypes.
        /// </summary>
        private void OnSelectedKeysChanged()
        {
            if (_disposed)
                return;
            var selected = SelectedKeys?.FirstOrDefault();
            if (selected == null)
                return;
            if (!selected.IsAggregateName)
            {
                SelectedItem = null;
                return;
            }
            SelectedItem = null;
            _interaction.EditAggregateInfo(selected, CanEdit);
        }

        /// <summary>
        /// A non-empty cell selection takes priority and clears the key selection. An empty or null
        /// list leaves the keys as they are.
        /// </summary>
        private void OnSelectedItemsChanged()
        {
            if (SelectedItems?.Any() == true)
                SelectedKeys = null;
        }

        /// <summary>
        /// Shows the maps for the aggregates reached from the current selection and excludes the
        /// table's other aggregates by name. For example, if the table yields A, B and C and the
        /// selected cells yield only A, then A is shown and B and C are excluded. The exclusion
        /// list is empty when the selection covers every cell.
        /// </summary>
        public void DisplayDependencies()
        {
            var items = FindSelection()?.ToList() ?? new List<DecisionValue>();
            var hasWholeSelection = Items.Count == items.Count;
            var context = this.ToTableAnalysisContext(items, Description.AsSingleAggregate());
            var aggregates = _analyzer.FindAggregates(Description.FullFilePath, context, Description.DataSpace)
                .Aggregates.ToList();
            var toShow = aggregates.Select(i => i.Name).ToHashSet();
            IReadOnlyCollection<SdoNodeDescription> exclude = hasWholeSelection ? Array.Empty<SdoNodeDescription>() : FindAggregates()
                .Aggregates
                .Where(i => !toShow.Contains(i.Name))
                .Select(i => i.ToNodeDescription(Description))
                .ToList();
            if (aggregates.Count > 0)
                _interaction.ShowDependencyMaps(aggregates.Select(i => i.ToNodeDescription(Description)).ToList(), exclude);
        }

        /// <summary>
        /// Selected cells come first. Otherwise it returns the non-empty cells that lie on any
        /// selected key, or all Items when no key is selected. Selected keys that match no cell
        /// give an empty list.
        /// </summary>
        private IEnumerable<DecisionValue> FindSelection()
        {
            if ((SelectedItems ?? Enumerable.Empty<DecisionValue>()).ToList() is { Count: > 0} atLeastOneSelectedValue)
                return atLeastOneSelectedValue;
            var selectedKeys = (SelectedKeys ?? Enumerable.Empty<DecisionKey>()).ToHashSet();
            if (selectedKeys.Count <= 0)
                return Items;
            var intersectedValues = Items
                .Where(i => !string.IsNullOrEmpty(i.TypedValue) && i.AllKeys.Any(j => selectedKeys.Contains(j)))
                .ToList();
            return intersectedValues;
        }

        private FormulaData ItemToFormulaData(DecisionValue selectedItem)
        {
            var result = new FormulaData()
            {
                Formula = selectedItem.TypedValue,
                RequiredOutputType = IsMultiOutput ? selectedItem.AllKeys.FirstOrDefault(i => i.DataType.HasValue)?.DataType : TableDataType,
                RootPath = Description.InputDataPath.ToString(),
                DataArea = Description.DataSpace,
                VirtualDataFields = this.FindOutputs()
                    .Where(i => !string.IsNullOrEmpty(i.Value?.ToString()))
                    .Select(n =>
                    {
                        string name = n.Value.ToString()!;
                        AggregateDataTypeInfo type = n.DataType ?? n.InferredType ?? TableAnalysis.DefaultTemplateFieldType;
                        return new KeyValuePair<string, AggregateDataTypeInfo>(name, type);
                    })
                    .Where(i => !string.IsNullOrEmpty(i.Key))
                    .ToList(),
                TemplateFields = AllHeaders.Where(k => k.Role == KeyRole.Template)
                    .Where(i => !string.IsNullOrEmpty(i.Name))
                    .Select(k => new KeyValuePair<string, AggregateDataTypeInfo>(k.Name!, k.TemplateDataType))
                    .ToList(),
                LabelDescription = Lang.TableDesignValueEditDescription
                    .Replace("%coords%", selectedItem.DescribeCoordinates().ToString())
                    .Replace("%dataSpace%", this.DataSpace)
            };
            return result;
        }

        /// <summary>
        /// Refuses with a message when the column clashes with the output column, and otherwise
        /// toggles the Template role.
        /// </summary>
        private bool MarkKeyAsTemplate(DecisionKeyHeader item)
        {
            var validationError = ValidateAsTemplateColumn(item);
            if (validationError != null)
            {
                _interaction.ShowMessage(validationError);
                return false;
            }
            return MarkKeyAsRole(item, KeyRole.Template);
        }
        
        /// <summary>
        /// After the toggle, IsMultiOutput is recomputed from all headers. When no output column
        /// remains, every key loses its DataType and InferredType, because per-key types are used
        /// only in multi-output mode.
        /// </summary>
        private bool MarkKeyAsOutput(DecisionKeyHeader item)
        {
            if (!MarkKeyAsRole(item, KeyRole.Output))
                return false;
            WithoutNotification(() => IsMultiOutput = AllHeaders.Any(i => i.Role == KeyRole.Output));
            _autoAnalysisSignal.Pulse();
            if (IsMultiOutput)
                return true;
            foreach (var row in AllKeys)
            {
                row.DataType = null;
                row.InferredType = null;
            }
            return true;
        }

        /// <summary>
        /// A template column must sit on the other axis from the output column. For example, with
        /// the output in TopKeyNames, a template column in TopKeyNames gives the collision message
        /// and one in LeftKeyNames is accepted. Without any output column, every column is
        /// accepted.
        /// </summary>
        private string ValidateAsTemplateColumn(DecisionKeyHeader item)
        {
            var outputKey = AllHeaders.FirstOrDefault(i => i.Role == KeyRole.Output);
            if (outputKey == null)
                // Any column is usable as long as there is no output defined
                return null;
            if (ReferenceEquals(item, outputKey))
                return Lang.TableDesignOutputNotUsableAsTemplate;
            var isTemplateTopKey = TopKeyNames.Contains(item);
            var isOutputTopKey = TopKeyNames.Contains(outputKey);
            if (isTemplateTopKey == isOutputTopKey)
                return Lang.TableDesignTemplateAndOutputCollision;
            return null;
        }

        /// <summary>
        /// For exclusive roles, every other header holding the same role is demoted to Input first.
        /// Applying the role a header already has resets it to Input, so the commands act as
        /// toggles.
        /// </summary>
        private bool MarkKeyAsRole(DecisionKeyHeader item, KeyRole newRole)
        {
            if (IsExclusiveRole(newRole))
            {
                foreach (var header in AllHeaders.Where(i => i.Role == newRole && !ReferenceEquals(i, item)))
                    header.Role = KeyRole.Input;
            }
            unchecked
            {
                // Ignore -> Ignore = Input
                // Output -> Output = Input
                item.Role = item.Role == newRole ? KeyRole.Input : newRole;
            }
            return true;
            
        }

        /// <summary>
        /// Ignored and Template may be held by several headers at once. Every other role is
        /// exclusive.
        /// </summary>
        private static bool IsExclusiveRole(KeyRole role)
        {
            return role != KeyRole.Ignored
                   && role != KeyRole.Template;
        }
        
        /// <summary>
        /// The target must be a DecisionKey, or the cast throws InvalidCastException.
        /// </summary>
        private static void BindPathToValue(DataPathBinding binding)
        {
            ((DecisionKey) binding.Target).Value = binding.Path;
        }

        /// <summary>
        /// Returning false for an output column stops WithPostNotification from raising a data
        /// change. An accepted binding also resets the column to Input.
        /// </summary>
        private static bool BindPathToKey(DataPathBinding binding)
        {
            var target = ((DecisionKeyHeader) binding.Target);
            if (target.Role == KeyRole.Output)
                // If a column is marked as output, don't allow to change the name.
                // Needs to be reset completely first.
                return false;
            target.Name = binding.Path;
            target.Role = KeyRole.Input;
            return true;
        }

        /// <summary>
        /// Skipped until data is loaded and while the table is read-only. Listeners are told about
        /// a change only when the snapshot differs from the last one.
        /// </summary>
        private void CheckChanges()
        {
            if (!DataReady || !CanEdit)
                return;
            _showDependenciesSignal.Pulse();
            if (RememberState())
                InvokeDataChanged();
        }

        /// <summary>
        /// Serialises the current DTO and pushes it only when it differs from the top snapshot, so
        /// edits that change nothing add no undo step. The first call, made in the constructor,
        /// always pushes.
        /// </summary>
        private bool RememberState()
        {
            var newState = Xml.Serialize(DecisionTableSdo.ToDto(this));
            var lastState = _historyStack.Count > 0 ? _historyStack.Peek() : null;
            if (newState == lastState)
                return false;
            _historyStack.Push(newState);
            return true;
        }

        /// <summary>
        /// Needs the current snapshot plus at least one earlier one. For example, stack [S0, S1,
        /// S2] pops S2 and applies S1, leaving S1 on top as the new comparison base. ApplyData runs
        /// with notification disabled so no new snapshot is pushed, and listeners are told once
        /// afterwards.
        /// </summary>
        private void ExecuteUndo()
        {
            if (_historyStack.Count < 2)
                return;
            _historyStack.Pop();
            var model = Xml.Deserialize<TableFormData>(_historyStack.Peek());
            WithoutNotification(() => ApplyData(model));
            InvokeDataChanged();
        }

        /// <summary>
        /// Any add, remove or clear counts as a data change. Rebinding then attaches handlers to
        /// items added since the last bind, including those rebuilt by ApplyData.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnDataChange(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
            RebindEvents();
        }

        /// <summary>
        /// Walks all five collections and their nested items through Traversing.YieldAll. Each
        /// handler is removed before it is added, so repeated calls never leave a double
        /// subscription.
        /// </summary>
        private void RebindEvents()
        {
            var all = new object[] {LeftKeyNames, TopKeyNames, LeftKeys, TopKeys, Items}.SelectMany(Traversing.YieldAll).ToList();
            foreach (var model in all.OfType<System.Collections.Specialized.INotifyCollectionChanged>())
            {
                model.CollectionChanged -= OnCollectionChanged;
                model.CollectionChanged += OnCollectionChanged;
            }
            foreach (var model in all.OfType<System.ComponentModel.INotifyPropertyChanged>())
            {
                model.PropertyChanged -= OnDataChange;
                model.PropertyChanged += OnDataChange;
            }
            // Special case: recompute all on modification (TypedValue of DecisionValue is not tracked)
            foreach (var item in all.OfType<DecisionValue>())
            {
                item.TypedValueChanged -= OnRecomputeInferred;
                item.TypedValueChanged += OnRecomputeInferred;
            }
            // Special case: recompute all on modification (DataType / InferredType of DecisionKey is not tracked)
            foreach (var item in all.OfType<DecisionKey>())
            {
                item.Changed -= OnRecomputeInferred;
                item.Changed += OnRecomputeInferred;
            }
        }

        /// <summary>
        /// Only re-analysis is pulsed here. No snapshot or data change follows from this handler.
        /// </summary>
        private void OnRecomputeInferred(object sender, EventArgs e)
        {
            _autoAnalysisSignal.Pulse();
        }

        /// <summary>
        /// With async false nothing is awaited, so results are written before the call returns. In
        /// multi-output mode each source key receives the runtime type of the first aggregate
        /// listing it. Only keys whose type differs are written, so the next pass after their
        /// Changed events writes nothing more.
        /// </summary>
        private async void RunAnalysis(bool async)
        {
            if (Description == null)
                return;
            var result = async ? await Task.Run(FindAggregates) : FindAggregates();
            var aggregates = result.Aggregates;
            if (IsMultiOutput)
            {
                foreach (var keyResult in aggregates.SelectMany(i => i.SourceKeys.Select(j => new {Key = j, Type = i.RuntimeType})).DistinctBy(i => i.Key).Where(i => i.Key.InferredType != i.Type).ToList())
                    keyResult.Key.InferredType = keyResult.Type;
                var errors = aggregates
                    .Where(i => i.Errors.Count > 0)
                    .SelectMany(i => i.SourceKeys.Select(j => new {Key = j, Errors = i.Errors}))
                    .GroupBy(i => i.Key);
                // Without a state in the data itself, we need to clear out previously found errors before setting new ones (as the aggregate errors can also come from column 1/2)
                foreach (var row in AllKeys)
                    row.Errors = Array.Empty<string>();
                // Then assign the new errors.
                foreach (var group in errors)
                    group.Key.Errors = group.SelectMany(i => i.Errors).ToList();
            }
            else
                InferredTableDataType = aggregates.FirstOrDefault()?.RuntimeType;

            // Aggregate errors are tagged with the aggregate's name. General analysis errors carry
            // no tag.
            AnalysisErrors = aggregates
                .SelectMany(aggregate => aggregate.Errors
                    .Select(error => new ErrorData() {Tag = aggregate.Name, Message = error}))
                .Concat(result.Errors
                    .Select(i => new ErrorData() {Message = i}))
                .ToList();
            OnAnalysisErrorsChanged();
        }

        /// <summary>
        /// The key lists are copied, so later changes to the caller's lists do not reach the new
        /// cell. The cell starts with an empty value, so FindSelection skips it when matching
        /// selected keys.
        /// </summary>
        public void CreateNewItem(IEnumerable<IList<DecisionKey>> vertical, IEnumerable<IList<DecisionKey>> horizontal)
        {
            var item = new DecisionValue()
            {
                TypedValue = string.Empty,
                TopPaths = horizontal.Select(x => new List<DecisionKey>(x)).ToList(),
                LeftPaths = vertical.Select(x => new List<DecisionKey>(x)).ToList()
            };
            // The add still raises CollectionChanged, which pulses analysis and rebinds handlers.
            // Only the data-change report is suppressed.
            WithoutNotification(() => Items.Add(item));
        }

        /// <summary>
        /// The flag is restored in finally, even when the action throws. It is a plain flag rather
        /// than a counter, so a nested call turns notification back on when the inner call returns.
        /// </summary>
        private void WithoutNotification(Action action)
        {
            _onDataChange.Enabled = false;
            try
            {
                action();
            }
            finally
            {
                _onDataChange.Enabled = true;
            }
        }
        
        /// <summary>
        /// Runs the action with notification off and raises one data change afterwards, but only
        /// when the action reports success.
        /// </summary>
        private void WithPostNotification(Func<bool> action)
        {
            var result = false;
            WithoutNotification(() => result = action());
            if (result)
                _onDataChange.Execute();
        }

        private void WithPostNotification(Action action)
        {
            WithPostNotification(() => {action(); return true; });
        }

        /// <summary>
        /// A new description changes where aggregates and the input root are resolved from, so
        /// dependencies and analysis are refreshed and an open editor is moved to the new root.
        /// </summary>
        protected override void OnDescriptionSet()
        {
            _showDependenciesSignal.Pulse();
            RunAnalysis(true);
            _currentEdit?.SwitchRoot(Description.InputDataPath.ToString());
        }

        /// <summary>
        /// Returns nothing for a table without aggregates. A single-output table with one aggregate
        /// gives a single unnamed aggregate with AggregateDescription. Otherwise, only aggregates
        /// whose name occurs exactly once are returned; for example, names A, A and B give only B.
        /// </summary>
        public MetaData GetMetaDescription()
        {
            var aggregates = FindAggregates().Aggregates;
            if (aggregates.Count == 0)
                return MetaData.Empty();
            if (!IsMultiOutput && aggregates.Count <= 1)
                return MetaData.Single(aggregates.First().ToDefinedAggregate().SetName(null).SetDescription(AggregateDescription));
            // Could be multi-aggregate output
            return MetaData.Many(aggregates.GroupBy(i => i.Name).Where(i => i.Count() == 1).Select(i => i.First().ToDefinedAggregate()));
        }

        /// <summary>
        /// The analysis context is named after the local name of the description's file. The schema
        /// variant takes the table name from its caller instead.
        /// </summary>
        private AggregateAnalysisResult FindAggregates() => _analyzer.FindAggregates(Description.FullFilePath, this.ToTableAnalysisContext(Description.LocalNameFromFile()), Description.DataSpace);
        private RecordSpec FindAggregatesAsSchema(string tableName) => _analyzer.FindAggregatesAsSchema(this.ToTableAnalysisContext(tableName), Description.DataSpace);

        /// <summary>
        /// Refreshes analysis and dependency maps when the transform becomes active. It re-opens
        /// the formula editor if an edit session exists, and otherwise cancels any edit left by
        /// another view.
        /// </summary>
        public override void OnActivated()
        {
            _autoAnalysisSignal.Pulse();
            _showDependenciesSignal.Pulse();
            if (_currentEdit == null)
                _interaction.CancelOngoingEdit();
            else
                EditCurrentFormula();
        }

        /// <summary>
        /// Ends the throttled subscriptions, so no analysis or snapshot runs after disposal.
        /// Handlers attached to the collections remain in place.
        /// </summary>
        public void Dispose()
        {
            _rxDisposables.Dispose();
            _disposed = true;
        }
    }
}
