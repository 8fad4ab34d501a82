/*
 * Wraps another aggregate description source and exposes only descriptions whose DataSpace equals
 * this instance's DataSpace and whose StorageId differs from the storage id given at construction.
 * Reads go to the inner source and are filtered afterwards. The inner change and removal events
 * are re-raised, with this object as sender, only for matching descriptions. The constructor
 * subscribes to the inner events and Dispose unsubscribes, so until disposed this instance stays
 * referenced by the inner source and keeps forwarding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Groups
{
    public class SdoGroupFilteredSource : IAggregateDescriptionSource, IDisposable
    {
        private readonly object _storageId;
        private readonly IAggregateDescriptionSource _source;
        public string DataSpace { get; }

        public SdoGroupFilteredSource(string dataSpace, object storageId, IAggregateDescriptionSource source)
        {
            DataSpace = dataSpace;
            _storageId = storageId;
            _source = source;
            _source.AggregateChanged += OnAggregateChanged;
            _source.AggregateRemoved += OnAggregateRemoved;
        }

        private void OnAggregateRemoved(object sender, EventArgs<AggregateDescription> e)
        {
            if (IsMatching(e.Value))
            {
                AggregateRemoved?.Invoke(this, e);
            }
        }

        private void OnAggregateChanged(object sender, EventArgs<AggregateDescription> e)
        {
            if (IsMatching(e.Value))
            {
                AggregateChanged?.Invoke(this, e);
            }
        }

        public async Task<IEnumerable<AggregateDescription>> ReadAllAsync()
        {
            // Where is lazy, so IsMatching runs each time the returned sequence is enumerated, not
            // when the task completes.
            return (await _source.ReadAllAsync()).Where(IsMatching);
        }

        public IEnumerable<AggregateDescription> ReadAll()
        {
            return _source.ReadAll().Where(IsMatching);
        }

        public AggregateDescription ReadOrNull(AggregateGlobalId id)
        {
            var description = _source.ReadOrNull(id);
            if (description is null || !IsMatching(description))
            {
                return null;
            }

            return description;
        }

        public event EventHandler<EventArgs<AggregateDescription>> AggregateChanged;
        public event EventHandler<EventArgs<AggregateDescription>> AggregateRemoved;

        private bool IsMatching(AggregateDescription description)
        {
            // Example: with DataSpace "A" and storage id 5, a description in "A" with StorageId 5
            // is excluded, one in "A" with StorageId 7 is kept, and one in "B" is always excluded.
            return description.DataSpace == DataSpace && !description.StorageId.Equals(_storageId);
        }

        public void Dispose()
        {
            _source.AggregateChanged -= OnAggregateChanged;
            _source.AggregateRemoved -= OnAggregateRemoved;
        }
    }
}
