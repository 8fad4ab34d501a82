using System;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Forms.Extensions
{
  /// <summary>
  /// Helpers of form controls and their settings.
  /// </summary>
  public static class FormExtensions
  {
    /// <summary>
    /// The key under which formulas find the control they are computed for.
    /// </summary>
    public const string CurrentControlKey = "CurrentControl";

    /// <summary>
    /// Runs the computation with the control as the formulas' current control, then puts the previous one back.
    /// </summary>
    public static void ComputeWithCurrentControl(this IBaseControl a_control, FormulaConfiguration a_configuration, Action a_computation)
    {
      var previous = a_configuration.GetData(CurrentControlKey);
      a_configuration.SetData(CurrentControlKey, a_control);
      try
      {
        a_computation();
      }
      finally
      {
        a_configuration.SetData(CurrentControlKey, previous);
      }
    }

    /// <summary>
    /// Writes the text in place of what stands from the index to the next closing bracket: "A.B(#).C" with "3" at
    /// the index of '#' gives "A.B(3).C".
    /// </summary>
    public static string ReplaceSignTillBracket(this string a_path, string a_text, int a_index)
    {
      var end = a_path.IndexOf(')', a_index);
      return a_path.Substring(0, a_index) + a_text + (end < 0 ? string.Empty : a_path.Substring(end));
    }
  }
}
