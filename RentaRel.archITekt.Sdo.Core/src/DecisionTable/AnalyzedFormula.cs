/*
 * Holds a formula's raw text together with its analysis results and key binding, and offers
 * copy-and-modify helpers. WithTemplatingContext and WithDependencies each make a shallow copy via
 * MemberwiseClone and set one property on that copy, leaving the original unchanged, while
 * reference-typed values such as KeyBinding stay shared between copies.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Analysis;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    [DebuggerDisplay("{RawForm}")]
    public class AnalyzedFormula
    {
        public string RawForm { get; set; }
        public KeyDimensions<DecisionKeyValue> KeyBinding { get; set; }
        public string CanonicalForm { get; set; }
        public IReadOnlyCollection<string> Dependencies { get; set; }
        /// <summary>
        /// Defaults to a fresh empty context, because Empty builds a new instance on each read.
        /// </summary>
        public FormulaTemplatingContext TemplatingContext { get; set; } = FormulaTemplatingContext.Empty;

        public AnalyzedFormula WithTemplatingContext(FormulaTemplatingContext context) =>
            WithClone(i => i.TemplatingContext = context);

        public AnalyzedFormula WithDependencies(IEnumerable<string> dependencies) =>
            WithClone(i => i.Dependencies = dependencies.ToList());

        AnalyzedFormula WithClone(System.Action<AnalyzedFormula> setup)
        {
            var clone = (AnalyzedFormula) MemberwiseClone();
            setup(clone);
            return clone;
        }
    }
}
