/*
 * Named numeric diagnostic levels, with a parser that accepts either a number or one of the public
 * constant names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RentaRel.Framework.Environment.Diagnostics
{
  public static class DiagnosticLevel
  {
    public const int Default = 10;

    public const int Full = 20;

    public const int Application = 30;

    private static readonly List<System.Tuple<FieldInfo, string>> Sm_fieldList;
      
    static DiagnosticLevel()
    {
      Sm_fieldList = typeof(DiagnosticLevel).GetFields().Select(f => System.Tuple.Create(f, f.Name)).ToList();
    }

    public static bool TryParse(string a_strLevel, out int a_level)
    {
      if (int.TryParse(a_strLevel, out a_level))
      {
        return true;
      }

      // Names match case-insensitively against public fields only, so "full" yields 20 and the
      // private list field is never matched.
      var tuple = Sm_fieldList.Find(n => string.Equals(n.Item2, a_strLevel, System.StringComparison.OrdinalIgnoreCase));
      if (tuple == null)
        return false;

      a_level = (int) tuple.Item1.GetValue(null);

      return true;
    }
  }
}
