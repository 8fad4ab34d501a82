/*
 * Carries the template substitutions for a formula: templated key fields with their values and
 * types, and template aggregates with their instantiated names and types.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public class FormulaTemplatingContext
    {
        /// <summary>
        /// Builds a new instance on every read, so a caller that modifies one does not affect the
        /// others.
        /// </summary>
        public static FormulaTemplatingContext Empty => new FormulaTemplatingContext();
        public IReadOnlyList<TemplatedKeyInstance> TemplateFields { get; set; } = System.Array.Empty<TemplatedKeyInstance>();
        public IReadOnlyList<TemplateAggregateInstance> TemplateAggregates { get; set; } = System.Array.Empty<TemplateAggregateInstance>();

        /// <summary>
        /// True only when both lists are empty; since both default to empty arrays, a freshly built
        /// context is empty.
        /// </summary>
        public bool IsEmpty => TemplateFields.Count == 0 && TemplateAggregates.Count == 0;
    }

    [DebuggerDisplay("{TemplateName}: {InstantiatedName}")]
    public class TemplateAggregateInstance
    {
        public string InstantiatedName { get; set; }
        public string TemplateName { get; set; }
        public AggregateDataTypeInfo Type { get; set; }
    }

    [DebuggerDisplay("{TemplateName} {DataType}: {TemplateValue}")]
    public class TemplatedKeyInstance
    {
        public object TemplateValue { get; set; }
        public AggregateDataTypeInfo DataType { get; set; }
        public string TemplateName { get; set; }
    }
}
