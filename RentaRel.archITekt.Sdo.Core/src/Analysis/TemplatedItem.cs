/*
 * A named, typed template field for formula analysis, flagged when it is a table column.
 */
namespace RentaRel.archITekt.Sdo.Core.Analysis
{
    using Sdo.Api.Aggregates;

    public class TemplatedItem
    {
        public string Name { get; set; }
        public AggregateDataTypeInfo Type { get; set; }
        public bool IsTableColumn { get; set; }
    }
}
