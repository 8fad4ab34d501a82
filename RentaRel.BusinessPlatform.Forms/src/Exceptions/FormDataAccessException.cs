using System;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Exceptions
{
  /// <summary>
  /// A control's field could not be read or written at its data source path.
  /// </summary>
  public class FormDataAccessException : FormControlException
  {
    public FormDataAccessException(string a_message, string a_dataSource, IBaseControl a_control, Exception a_inner, object a_value = null)
      : base(a_message + " (" + a_control?.Name + ": " + a_dataSource + ")", a_control, a_inner)
    {
      DataSource = a_dataSource;
      Value = a_value;
    }

    public string DataSource { get; }

    public object Value { get; }
  }
}

namespace RentaRel.BusinessPlatform.Forms.Exceptions
{
  /// <summary>
  /// A list control found no list at its data source path.
  /// </summary>
  public class ListEmptyException : FormControlException
  {
    public ListEmptyException(string a_message, string a_dataSource, IBaseControl a_control) : base(a_message, a_control)
    {
      DataSource = a_dataSource;
    }

    public string DataSource { get; }
  }
}
