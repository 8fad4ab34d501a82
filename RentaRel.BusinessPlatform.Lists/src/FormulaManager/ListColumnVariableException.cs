using System;

namespace RentaRel.BusinessPlatform.Lists.FormulaManager
{
  /// <summary>
  /// A list column's variable that could not be read for the chosen row.
  /// </summary>
  public class ListColumnVariableException : Exception
  {
    public ListColumnVariableException(string a_message, Exception a_inner = null) : base(a_message, a_inner)
    {
    }
  }
}
