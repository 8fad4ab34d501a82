/*
 * Registers the Sdo custom code type with a package, and builds formula text that calls its
 * Quantize method.
 */
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Trains;
using VTS2.Base.Data;
using VTS2.Core.Blocks;
using VTS2.Core.CustomClass;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public static class SdoCustomCodeExtensions
  {
    public static void AddSdoCustomCodeReference(this PackageContext packageContext)
    {
      // Matching is by name only, so a second call adds nothing.
      if (packageContext.CustomCodeReference.Any((CustomCodeReference x) =>
            string.Equals(x.Name, "Sdo")))
        return;
      packageContext.CustomCodeReference.Add(new CustomCodeReference()
      {
        Name = "Sdo",
        AssemblyName = typeof (SdoCustomCode).Assembly.FullName,
        TypeName = typeof (SdoCustomCode).FullName
      });
    }
    
    /// <summary>
    /// Plain concatenation with no escaping: "x" and "0.5" give "Sdo.Quantize(x, 0.5)".
    /// </summary>
    public static string GetQuantizationFormula(this string valueFormula, string quantizationFormula)
    {
      return "Sdo.Quantize(" + valueFormula + ", " + quantizationFormula + ")";
    }
  }
}
