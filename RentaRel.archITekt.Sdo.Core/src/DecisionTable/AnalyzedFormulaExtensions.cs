/*
 * Turns an AnalysisResult into a formula object by copying its dependencies and canonical form and
 * adding the caller's raw text and key binding. One overload also stores a template binding and so
 * builds the TemplateBoundAnalyzedFormula subclass, while the other builds a plain
 * AnalyzedFormula.
 */
using RentaRel.archITekt.Sdo.Core.Analysis;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    internal static class AnalyzedFormulaExtensions
    {
        /// <summary>
        /// The return type is the subclass, so callers can read TemplateBinding without a cast.
        /// </summary>
        public static TemplateBoundAnalyzedFormula ToAnalyzedFormula(this AnalysisResult item,
                                                                     string rawForm,
                                                                     KeyDimensions<DecisionKeyValue> binding,
                                                                     KeyDimensions<DecisionKey> template) =>
            new TemplateBoundAnalyzedFormula
            {
                Dependencies = item.Dependencies,
                CanonicalForm = item.CanonicalForm,
                KeyBinding = binding,
                TemplateBinding = template,
                RawForm = rawForm
            };

        /// <summary>
        /// TemplatingContext is not set here, so it keeps its empty default.
        /// </summary>
        public static AnalyzedFormula ToAnalyzedFormula(this AnalysisResult item,
                                                        string rawForm,
                                                        KeyDimensions<DecisionKeyValue> binding) =>
            new AnalyzedFormula
            {
                Dependencies = item.Dependencies,
                CanonicalForm = item.CanonicalForm,
                KeyBinding = binding,
                RawForm = rawForm
            };
    }
}
