/*
 * Lets the user pick aggregates for a group and derives the rest of the group from them. The
 * explicit selection lives in _fullSelection and is pushed onto the loaded items'
 * ExplicitGroupPart flags; selected paths with no loaded item are reported as UnknownItems. User
 * edits flow back from item events into the selection. Every change ends in Recalculate, which
 * resets the derived flags and runs the chain analyzer over the group. It then assigns topological
 * layer numbers, marks implicit members and indirect dependencies, or sets ErrorMessage instead.
 * The _selfChange flag keeps the model's own flag writes from being treated as user edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.AggregateList.Data;
using RentaRel.archITekt.Sdo.Core.Reactive;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Groups
{
    public class SdoGroupModel : ColumnPersistingListModel<SdoGroupListItemModel>
    {
        /// <summary>
        /// Maps each bound item's global id to its item. BindItem and UnbindItem keep it in step,
        /// and Recalculate uses it to get from analyzed aggregates back to list items.
        /// </summary>
        private readonly Dictionary<AggregateGlobalId, SdoGroupListItemModel> _descriptionToModel = new Dictionary<AggregateGlobalId, SdoGroupListItemModel>();
        private readonly AggregateChainAnalyzer _analyzer;
        /// <summary>
        /// Set while the model itself writes ExplicitGroupPart, so that OnItemSelectionChange
        /// ignores those writes.
        /// </summary>
        private readonly ScopedFlag _selfChange = new ScopedFlag();

        // explicit selection is represented by full path
        private IReadOnlyCollection<string> _fullSelection = Array.Empty<string>();
        /// <summary>
        /// Selected full paths that match no loaded item.
        /// </summary>
        private IReadOnlyCollection<string> _unknownItems = Array.Empty<string>();
        private string _errorMessage;
        private string _dataSpace;

        public bool IsValid => UnknownItems.Count == 0 && string.IsNullOrEmpty(ErrorMessage);

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
                    return;
                _errorMessage = value;
                OnPropertyChanged(nameof(IsValid));
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public ICommand DeselectAll { get; }

        public ICommand ClearUnknown { get; }

        public string DataSpace
        {
            get => _dataSpace;
            set
            {
                if (string.Equals(_dataSpace, value, StringComparison.Ordinal))
                    return;
                _dataSpace = value;
                OnPropertyChanged(nameof(DataSpace));
            }
        }

        public IReadOnlyCollection<string> SelectedAggregates
        {
            get => _fullSelection;
            set
            {
                // This is object.Equals, so a collection type that does not override Equals counts
                // as unchanged only when the same instance is passed. Unlike user edits, this
                // setter raises no InvokeDataChanged.
                if (Equals(SelectedAggregates, value))
                    return;
                _fullSelection = value;
                SynchronizeExplicitSelection();
                Recalculate();
                OnPropertyChanged(nameof(SelectedAggregates));
            }
        }

        public IReadOnlyCollection<string> UnknownItems
        {
            get => _unknownItems;
            protected set
            {
                if (Equals(_unknownItems, value))
                    return;
                _unknownItems = value;
                OnPropertyChanged(nameof(IsValid));
                OnPropertyChanged(nameof(UnknownItems));
            }
        }

        public SdoGroupModel(IAggregateDescriptionSource source,
            ISdoListInteraction<SdoGroupListItemModel> interaction,
            AggregateChainAnalyzer analyzer) : base(source, interaction)
        {
            _analyzer = analyzer;
            var deselectAll = new Command(OnDeselectAll);
            DeselectAll = deselectAll;
            var clearUnknown = new Command(() =>
            {
                // Unknown paths have no items, so dropping them needs no Recalculate; only the
                // selection and the unknown list change.
                _fullSelection = _fullSelection.Where(i => !UnknownItems.Contains(i)).ToList();
                UnknownItems = Array.Empty<string>();
                InvokeDataChanged();
            });
            ClearUnknown = clearUnknown;
            // Both commands are disabled while the model is read-only and enabled again when it is
            // not.
            ReactiveSource.FromNotifier(this).Property(i => i.IsReadOnly).Subscribe(ro =>
            {
                deselectAll.CanExecute = !ro;
                clearUnknown.CanExecute = !ro;
            });
        }

        private void OnDeselectAll()
        {
            // Measured before clearing, so InvokeDataChanged fires only if something was actually
            // selected or unknown.
            var changed = UnknownItems.Count > 0 || Items.Any(i => i.ExplicitGroupPart);
            _fullSelection = Array.Empty<string>();
            UnknownItems = Array.Empty<string>();
            // Each flag write would otherwise pass through OnItemSelectionChange and recalculate
            // once per item. A single Recalculate follows instead.
            using (_selfChange.Set())
            {
                foreach (var item in Items)
                    item.ExplicitGroupPart = false;
            }
            Recalculate();
            if (changed)
                InvokeDataChanged();
        }

        protected override void BindItem(SdoGroupListItemModel model)
        {
            model.ExplicitGroupPartChanged += OnItemSelectionChange;
            _descriptionToModel[model.Aggregate.GlobalUniqueId] = model;
        }

        protected override void UnbindItem(SdoGroupListItemModel model)
        {
            model.ExplicitGroupPartChanged -= OnItemSelectionChange;
            _descriptionToModel.Remove(model.Aggregate.GlobalUniqueId);
        }

        protected override void CopyIntoNewItem(SdoGroupListItemModel model, SdoGroupListItemModel source)
        {
            // Keeps the explicit choice when an item is replaced by a new model.
            model.ExplicitGroupPart = source.ExplicitGroupPart;
        }

        protected override void ItemsChanged()
        {
            DataReloaded();
        }

        protected override void DataReloaded()
        {
            SynchronizeExplicitSelection();
            Recalculate();
        }

        private void SynchronizeExplicitSelection()
        {
            using (_selfChange.Set())
            {
                // Using a set means each unknown path is listed once. ToDictionary throws if two
                // loaded items share a full path.
                var selection = _fullSelection.ToHashSet();
                var allItems = Items.ToDictionary(i => i.Aggregate.FullPath);
                // Every loaded item's ExplicitGroupPart is set to match the selection, so items
                // dropped from the selection lose their flag.
                foreach (var item in Items)
                {
                    item.ExplicitGroupPart = selection.Contains(item.Aggregate.FullPath);
                }
                UnknownItems = selection.Where(i => !allItems.ContainsKey(i)).ToList();
            }
        }

        private void OnItemSelectionChange(object sender, EventArgs e)
        {
            if (_selfChange)
                return;
            var item = (SdoGroupListItemModel)sender;
            var fullPath = item.Aggregate.FullPath;
            // Distinct keeps a path from being stored twice if the same item is checked again.
            _fullSelection = item.ExplicitGroupPart
                ? _fullSelection.ConcatOne(fullPath).Distinct().ToList()
                : _fullSelection.Where(i => i != fullPath).ToList();
            Recalculate();
            InvokeDataChanged();
        }

        protected override SdoGroupListItemModel AggregateToModel(AggregateDescription description)
        {
            return description.ToAggregateListItemModel<SdoGroupListItemModel>();
        }

        private void Recalculate()
        {
            // Derived flags are reset first, so results from an earlier selection never remain,
            // even when the method returns early with an error.
            foreach (var item in Items)
            {
                item.TopologicalOrder = null;
                item.IndirectDependency = false;
                item.ImplicitGroupPart = false;
            }

            var groupAggregates = Items.Where(i => i.IsGroupPart).Select(i => i.Aggregate).ToList();
            if (groupAggregates.Count == 0)
            {
                ErrorMessage = Lang.SdoGroupEmptyGroup;
                return;
            }

            // Flatten takes in the children of each member, so a cycle anywhere below a member
            // blocks the whole group.
            var allGroupChildren = groupAggregates.SelectMany(i => i.Flatten()).ToList();
            if (allGroupChildren.Any(i => i.Status.HasFlag(AggregateStatus.Circular)))
            {
                ErrorMessage = Lang.SdoGroupCyclicDependency;
                return;
            }

            var chain = _analyzer.AnalyzeChain(allGroupChildren);
            // On success Informations is empty, so ErrorMessage becomes null and any earlier error
            // is cleared.
            ErrorMessage = chain.Informations.FirstOrDefault();
            if (chain.Informations.Count > 0)
                return;

            // Layers are numbered from 1: aggregates in the first chain layer get TopologicalOrder
            // 1, the next layer 2. The lookup below expects every chain aggregate to have a bound
            // item.
            var indexedLayers = chain.Value.ChainLayer.Select((item, index) => new {item, Index = index + 1}).ToList();
            foreach (var layer in indexedLayers)
            {
                foreach (var model in layer.item.Items.Select(item => _descriptionToModel[item.GlobalUniqueId]))
                {
                    model.TopologicalOrder = layer.Index;
                }
            }

            var groupPartItems = chain.Value.ChainLayer.SelectMany(i => i.Items).ToList();
            // Dependants of group members are included too, but only those present in the list.
            // Items already explicit are skipped, so no item is both explicit and implicit.
            var allRelevant = groupAggregates.SelectMany(i => i.AllDependantAggregates())
                .Where(i => _descriptionToModel.ContainsKey(i.GlobalUniqueId));
            foreach (var model in groupPartItems.Concat(allRelevant)
                .Select(i => _descriptionToModel[i.GlobalUniqueId]).Where(i => !i.ExplicitGroupPart))
            {
                model.ImplicitGroupPart = true;
            }

            // Aggregates that the chain needs beyond the group are flagged as indirect
            // dependencies.
            foreach (var model in chain.Value.AdditionalDependencies.Select(i => _descriptionToModel[i.GlobalUniqueId]))
            {
                model.IndirectDependency = true;
            }
        }
    }
}
