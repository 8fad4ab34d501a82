/*
 * Carries the identity and display data of a selected list item to event handlers, and
 * ToSelectionArgs builds it from an AggregateListItemModel. All values are fixed at construction
 * except NoDetails, which starts false and which handlers can set.
 */
using System;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.Events
{
    public class SelectedFormulaEventArgs : EventArgs
    {
        public SelectedFormulaEventArgs(Guid versionId, string key, string dataSpace, string preview, string recordPath, AggregateDescription aggregateDescription)
        {
            VersionId = versionId;
            RecordPath = recordPath;
            AggregateDescription = aggregateDescription;
            Key = key;
            DataSpace = dataSpace;
            Preview = preview;
        }

        public string Key { get; }
        public string DataSpace { get; }
        public string Preview { get; }
        public Guid VersionId { get;  }
        public string RecordPath { get; }
        public bool NoDetails { get; set;  }
        public AggregateDescription AggregateDescription { get; }
    }

    public static class SelectedFormulaEventArgsExtensions
    {
        /// <summary>
        /// Maps the model's Name to Key and its Aggregate to AggregateDescription. The cast
        /// requires GetStorageId to yield a Guid.
        /// </summary>
        public static SelectedFormulaEventArgs ToSelectionArgs(this AggregateListItemModel model) =>
            new SelectedFormulaEventArgs((Guid)model.GetStorageId(), model.Name, model.DataSpace, model.Preview, model.RecordPath, model.Aggregate);
    }
}
