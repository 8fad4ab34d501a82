/*
 * Records the template key binding alongside a formula; the base class's With methods clone it as
 * this subclass, keeping TemplateBinding.
 */
namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    internal class TemplateBoundAnalyzedFormula : AnalyzedFormula
    {
        public KeyDimensions<DecisionKey> TemplateBinding { get; set; }
    }
}
