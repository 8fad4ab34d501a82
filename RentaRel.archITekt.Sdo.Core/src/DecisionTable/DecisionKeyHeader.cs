/*
 * Describes one level of keys on a table axis: its name, its role, and the data type used when it
 * is templated, which defaults to TableAnalysis.DefaultTemplateFieldType.
 */
using PropertyChanged;
 using RentaRel.archITekt.Sdo.Api.Aggregates;
 using RentaRel.archITekt.Sdo.Core.Analysis;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    [AddINotifyPropertyChangedInterface]
    public class DecisionKeyHeader
    {
        public string Name { get; set; }

        public KeyRole Role { get; set; }
        public AggregateDataTypeInfo TemplateDataType { get; set; } = TableAnalysis.DefaultTemplateFieldType;
    }
}
