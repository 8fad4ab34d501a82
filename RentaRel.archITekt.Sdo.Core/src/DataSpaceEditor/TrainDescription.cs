/*
 * Plain holder pairing a name with an aggregate description.
 */
namespace RentaRel.archITekt.Sdo.Core.DataSpaceEditor
{
    using Api.Aggregates;
    using PropertyChanged;

    public class TrainDescription
    {
        public string Name { get; set; }

        public AggregateDescription Aggregate { get; set; }
    }
}
