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

namespace RentaRel.BusinessPlatform.Forms
{
  using System.Collections.Generic;
  using RentaRel.BusinessPlatform.Forms.Exceptions;
  using System.Linq;
  using RentaRel.archITekt.Core.Integrity;

  /// <summary>
  /// A form definition whose check found faults; the message lists them.
  /// </summary>
  public class FormValidationException : FormException
  {
    public FormValidationException(IntegrityStatus a_status, string a_message, IEnumerable<string> a_faults)
      : base(a_message + Environment.NewLine + string.Join(Environment.NewLine, a_faults ?? Enumerable.Empty<string>()))
    {
      Status = a_status;
    }

    public IntegrityStatus Status { get; }
  }

  /// <summary>
  /// The web controls of a form could not be built from its definition.
  /// </summary>
  public class FormLoadingException : FormException
  {
    public FormLoadingException(string a_message) : base(a_message)
    {
    }

    public FormLoadingException(string a_message, Exception a_inner) : base(a_message, a_inner)
    {
    }
  }
}
