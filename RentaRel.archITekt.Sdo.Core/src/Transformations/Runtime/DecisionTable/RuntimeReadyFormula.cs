/*
 * Holds one formula prepared for execution: its raw text, its key binding converted to path key
 * values, and its templating context.
 */
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using VTS2.Base.Data;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
  internal class RuntimeReadyFormula
  {
    public KeyDimensions<IPathKeyValue> KeyBinding { get; set; }

    public FormulaTemplatingContext TemplatingContext { get; set; }

    public string Text { get; set; }
  }
}
