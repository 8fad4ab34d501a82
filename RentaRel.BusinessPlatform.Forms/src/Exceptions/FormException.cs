using System;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Exceptions
{
  /// <summary>
  /// A fault of a form or its definition.
  /// </summary>
  public class FormException : Exception
  {
    public FormException(string a_message) : base(a_message)
    {
    }

    public FormException(string a_message, Exception a_inner) : base(a_message, a_inner)
    {
    }
  }

  /// <summary>
  /// A fault of one control of a form; the control is named in the message shown.
  /// </summary>
  public class FormControlException : FormException
  {
    public FormControlException(string a_message, IBaseControl a_control) : base(a_message)
    {
      Control = a_control;
    }

    public FormControlException(string a_message, IBaseControl a_control, Exception a_inner) : base(a_message, a_inner)
    {
      Control = a_control;
    }

    public IBaseControl Control { get; }
  }
}

namespace RentaRel.BusinessPlatform.Forms.Exceptions
{
  /// <summary>
  /// The controls of a container take more columns than its grid has.
  /// </summary>
  public class MoreThanDefaultNumberOfColumnsException : FormException
  {
    public MoreThanDefaultNumberOfColumnsException(int a_columnCount)
      : base("The controls take " + a_columnCount + " columns, more than the grid has.")
    {
    }
  }
}
