/*
 * Plain data carrier for a formula edit request: label, formula text, data area, root path, an
 * optional required output type, and named type entries for virtual and template fields.
 */
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Services
{
    public class FormulaData
    {
        public string LabelDescription { get; set; }
        public string Formula { get; set; }
        public string DataArea { get; set; }
        public AggregateDataTypeInfo? RequiredOutputType { get; set; }
        public IReadOnlyCollection<KeyValuePair<string, AggregateDataTypeInfo>> VirtualDataFields { get; set; }
        
        public string RootPath { get; set; }

        public IReadOnlyCollection<KeyValuePair<string, AggregateDataTypeInfo>> TemplateFields { get; set; }
    }
}
