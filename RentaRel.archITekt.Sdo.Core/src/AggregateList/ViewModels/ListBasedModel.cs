/*
 * Base class for aggregate list view models: it loads rows from an IAggregateDescriptionSource
 * through the ReloadData command and then keeps Items in step with the source's change and removal
 * events, matching rows by GlobalUniqueId. Subclasses build rows in AggregateToModel and can hook
 * row binding, state copying and post-update steps. Selection changes are throttled before
 * SelectionChanged and the interaction's dependency view are invoked. Source handlers stay
 * attached until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Reactive;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    public abstract class ListBasedModel<TItemModel>
        : NotifyingPropertyChangedObject, IDisposable
        where TItemModel : class, IAggregateHolder
    {
        private readonly IAggregateDescriptionSource _source;

        private bool _isReloading;
        private IList<TItemModel> _items = new ObservableCollection<TItemModel>();
        private bool _isReadOnly;
        /// <summary>
        /// Null until the view assigns a selection.
        /// </summary>
        private IList<TItemModel> _selectedItems;

        protected ListBasedModel(IAggregateDescriptionSource source, ISdoListInteraction<TItemModel> interaction)
        {
            _source = source;

            ReloadData = new Command(ReloadAsync);
            // The storage id is unboxed to Guid, so rows opened here need an Aggregate whose
            // StorageId holds a Guid.
            Open = new Command<TItemModel>(async i => await interaction.Open((Guid)i.GetStorageId(), CancellationToken.None));
            ShowDetails = new Command<TItemModel>(interaction.ShowDetails);

            _source.AggregateChanged += OnAggregateChanged;
            _source.AggregateRemoved += OnAggregateRemoved;

            // Selection bursts within 600 ms collapse to the last one; for example, picking three
            // rows quickly raises SelectionChanged once. A null selection still raises the event
            // but skips ShowDependencies. SynchronizationContext.Current is read here, so build on
            // a thread that has one.
            ReactiveSource
                .FromNotifier(this)
                .Property(i => i.SelectedItems)
                .Throttle(TimeSpan.FromMilliseconds(600))
                .ObserveOn(SynchronizationContext.Current)
                .ToEvent()
                .OnNext += i =>
                {
                    InvokeSelectionChanged();

                    if (i != null)
                    {
                        interaction.ShowDependencies(i.Select(j => j.Aggregate));
                    }
                };
        }

        /// <summary>
        /// Disables the reload command for the duration of a load, paired with the IsReloading
        /// guard in ReloadAsync.
        /// </summary>
        private void OnIsReloadingChanged()
        {
            ((Command) ReloadData).CanExecute = !IsReloading;
        }

        public event EventHandler DataChanged;

        protected void InvokeDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lets subclasses skip work nobody listens for, as ColumnPersistingListModel does.
        /// </summary>
        protected bool DataChangedSet => DataChanged != null;

        public event EventHandler SelectionChanged;

        private void InvokeSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public IList<TItemModel> Items
        {
            get => _items;
            protected set
            {
                if (Equals(_items, value)) return;
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public bool IsReloading
        {
            get => _isReloading;
            private set
            {
                if (_isReloading == value) return;
                _isReloading = value;
                OnIsReloadingChanged();
                OnPropertyChanged(nameof(IsReloading));
            }
        } 

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly == value) return;
                _isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        public ICommand Open { get; }

        public ICommand ShowDetails { get; }

        public ICommand ReloadData { get; }

        public IList<TItemModel> SelectedItems
        {
            get => _selectedItems;
            set
            {
                if (Equals(_selectedItems, value)) return;
                _selectedItems = value;
                OnPropertyChanged(nameof(SelectedItems));
            }
        }

        private async void ReloadAsync()
        {
            // A call made while a load is pending returns at once without starting another.
            if (IsReloading)
                return;

            IsReloading = true;

            ObservableCollection<TItemModel> items;
            try
            {
                items = await LoadItemsAsync();
            }
            catch (Exception)
            {
                IsReloading = false;
                return;
            }

            // The old rows are unbound only after the new ones have loaded, so the list stays
            // intact during the await. If the load throws, the current rows stay and reload is
            // enabled again.
            foreach (var model in Items)
            {
                UnbindItem(model);
            }

            foreach (var model in items)
            {
                BindItem(model);
            }

            // Assigns a new collection instance rather than refilling the old one, so bindings
            // must react to the Items property change, not to collection events on the old
            // instance.
            Items = items;

            IsReloading = false;

            // Runs after IsReloading is false, so the hook sees the reload command enabled again.
            DataReloaded();
        }

        private async Task<ObservableCollection<TItemModel>> LoadItemsAsync()
        {
            var items = await _source.ReadAllAsync();
            return new ObservableCollection<TItemModel>(items.Select(AggregateToModel));
        }

        private void OnAggregateChanged(object sender, EventArgs<AggregateDescription> e)
        {
            // Every row's Aggregate must be set, since GetUniqueId dereferences it for each row
            // scanned.
            var existing = Items.FirstOrDefault(i => i.GetUniqueId() == e.Value.GlobalUniqueId);
            if (existing != null)
            {
                UnbindItem(existing);
                Items.Remove(existing);
            }
            
            var newItem = AggregateToModel(e.Value);
            if (existing != null)
            {
                // The new row is the target and the old one the source, letting subclasses carry
                // row state across the replacement.
                CopyIntoNewItem(newItem, existing);
            }

            BindItem(newItem);
                
            // Appending after the removal above moves an updated row to the end of Items; an
            // aggregate not yet listed is added the same way.
            Items.Add(newItem);

            ItemsChanged();
        }

        /// <summary>
        /// Runs after each single-row update or removal from source events, not after a reload,
        /// which calls DataReloaded instead.
        /// </summary>
        protected virtual void ItemsChanged()
        { }

        protected virtual void DataReloaded()
        { }

        /// <summary>
        /// Called for every row entering Items, from a reload or a change event.
        /// </summary>
        protected virtual void BindItem(TItemModel model)
        { }

        protected virtual void UnbindItem(TItemModel model)
        { }

        protected abstract TItemModel AggregateToModel(AggregateDescription description);

        protected virtual void CopyIntoNewItem(TItemModel model, TItemModel source)
        { }

        private void OnAggregateRemoved(object sender, EventArgs<AggregateDescription> e)
        {
            var existing = Items.FirstOrDefault(i => i.GetUniqueId() == e.Value.GlobalUniqueId);
            // Ids not in the list are ignored and ItemsChanged is not raised.
            if (existing == null)
                return;

            Items.Remove(existing);
            ItemsChanged();
        }
        #region Implementation of IDisposable

        public virtual void Dispose()
        {
            // Detaching stops source events from reaching this model.
            _source.AggregateChanged -= OnAggregateChanged;
            _source.AggregateRemoved -= OnAggregateRemoved;
        }

        #endregion
    }
}
