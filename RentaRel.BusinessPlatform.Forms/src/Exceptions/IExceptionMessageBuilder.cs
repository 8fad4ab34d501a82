using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Forms.Exceptions
{
  /// <summary>
  /// Builds the message a user is shown for an error of a form control.
  /// </summary>
  public interface IExceptionMessageBuilder
  {
    string BuildUpMessage(string a_orginalMessage, IBaseControl a_control);
  }
}
