/*
 * Extends the list model with a replaceable set of column definitions and turns layout
 * replacements into DataChanged events. It throttles them so that a burst of assignments yields
 * one notification.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.Definition;
using RentaRel.archITekt.Sdo.Core.Reactive;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    public abstract class ColumnPersistingListModel<TItemModel>
        : ListBasedModel<TItemModel>
        where TItemModel : class, IAggregateHolder
    {
        /// <summary>
        /// Starts as an empty array, not null, so readers can enumerate before any layout is
        /// assigned.
        /// </summary>
        private IList<ColumnDefinition> _columnDefinitions = Array.Empty<ColumnDefinition>();

        protected ColumnPersistingListModel(
            IAggregateDescriptionSource source,
            ISdoListInteraction<TItemModel> interaction)
            : base(source, interaction)
        {
            // Changes are dropped while DataChanged has no handler; otherwise a 600 ms quiet
            // period collapses bursts into one event on the SynchronizationContext read here, so
            // construction must happen on a thread that has one.
            ReactiveSource
                .FromNotifier(this)
                .Property(i => i.ColumnDefinitions)
                .Where(i =>
                    DataChangedSet)
                .Throttle(TimeSpan.FromMilliseconds(600))
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(i =>
                    InvokeDataChanged());
        }

        public IList<ColumnDefinition> ColumnDefinitions
        {
            get => _columnDefinitions;
            set
            {
                if (Equals(_columnDefinitions, value)) return;
                _columnDefinitions = value;
                OnPropertyChanged(nameof(ColumnDefinitions));
            }
        }        
    }
}
