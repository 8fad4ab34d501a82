/*
 * Describes how a table is templated: the key paths that hold template values, the templated
 * items, the header keys, and a function that builds instantiated names.
 */
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Core.Analysis;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public class TemplateDefinition
    {
        /// <summary>
        /// Appends each argument to the name with no separator, so name "Rate" with args "A" and
        /// "1" gives "RateA1".
        /// </summary>
        static readonly System.Func<string, IEnumerable<string>, string> DefaultNaming = (name, args) => name + string.Concat(args);

        public IReadOnlyList<DecisionKeyPath<DecisionKey>> TemplateValues { get; set; }
        public IReadOnlyList<TemplatedItem> TemplateItems { get; set; }
        public System.Func<string, IEnumerable<string>, string> Naming { get; set; }
        /// <summary>
        /// Only Empty sets this to true, because the setter is private; TemplateKeys stays null in
        /// that instance.
        /// </summary>
        public bool IsEmpty { get; private set; }
        public IReadOnlyList<DecisionKeyHeader> TemplateKeys { get; set; }

        public static TemplateDefinition Empty() => new TemplateDefinition
                                                    {
                                                        Naming = DefaultNaming,
                                                        TemplateValues = System.Array.Empty<DecisionKeyPath<DecisionKey>>(),
                                                        TemplateItems = System.Array.Empty<TemplatedItem>(),
                                                        IsEmpty = true
                                                    };
    }
}
