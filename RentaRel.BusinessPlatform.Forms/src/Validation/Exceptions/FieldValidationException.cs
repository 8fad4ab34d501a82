using System;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Validation.Exceptions
{
  /// <summary>
  /// A field's value that cannot be taken (wrong format, out of range); the message is shown at the field.
  /// </summary>
  public class FieldValidationException : Exception
  {
    public FieldValidationException(string a_message) : base(a_message)
    {
    }

    public FieldValidationException(string a_message, string a_clientId) : base(a_message)
    {
      ClientId = a_clientId;
    }

    public FieldValidationException(IBaseControl a_control, string a_message, string a_clientId) : this(a_message, a_clientId)
    {
      CallingControl = a_control;
    }

    public string ClientId { get; }

    /// <summary>
    /// The control whose value was refused, when the exception names it.
    /// </summary>
    public IBaseControl CallingControl { get; }

    public string MessageText => Message;
  }
}
