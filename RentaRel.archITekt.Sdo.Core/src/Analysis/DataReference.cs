/*
 * Holds one path string, which the debugger also displays.
 */
using System.Diagnostics;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  [DebuggerDisplay("{Path}")]
  public class DataReference
  {
    public string Path { get; set; }
  }
}
