/*
 * List view model for aggregate items. It passes its source and interaction to
 * ColumnPersistingListModel and changes only how each AggregateDescription becomes a row model.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.Data;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    public class SdoAggregateListViewModel : ColumnPersistingListModel<AggregateListItemModel>
    {
        public SdoAggregateListViewModel(IAggregateDescriptionSource source,
            ISdoListInteraction<AggregateListItemModel> interaction ) : base(source,interaction)
        { }

        /// <summary>
        /// After the generic conversion, copies DataSpace from the description onto the row model.
        /// </summary>
        protected override AggregateListItemModel AggregateToModel(AggregateDescription description)
        {
            var model = description.ToAggregateListItemModel<AggregateListItemModel>();
            model.DataSpace = description.DataSpace;
            return model;
        }
    }
}
