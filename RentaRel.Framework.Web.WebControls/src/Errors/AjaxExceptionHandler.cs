using RentaRel.Framework.Web.Core.WebControls.Errors;

namespace RentaRel.Framework.Web.WebControls.Errors
{
  /// <summary>
  /// Names the client function that handles errors of AJAX calls.
  /// </summary>
  public class AjaxExceptionHandler : IAjaxExceptionHandler
  {
    public string ClientExceptionHandler => "AjaxErrorHandler";
  }

  /// <summary>
  /// Names the client function that handles script errors.
  /// </summary>
  public class JsExceptionHandler : IJsExceptionHandler
  {
    public string ClientExceptionHandler => "JsErrorHandler";
  }
}
