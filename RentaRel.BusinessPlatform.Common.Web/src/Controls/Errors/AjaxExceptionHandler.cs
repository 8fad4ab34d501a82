/*
 * Supplies the fixed name AjaxErrorHandler as the ClientExceptionHandler value.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Controls.Errors
{
    public class AjaxExceptionHandler : IAjaxExceptionHandler
    {
        public string ClientExceptionHandler => "AjaxErrorHandler";
    }
}
