/*
 * Sends info and error messages to UserMessage after HTML-encoding them. The overloads that take a
 * client id wrap the message in an anchor that calls GetWindowFromFrame().FC with that id when
 * clicked.
 */
using System.Web;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Forms.Web.Contracts.Implementation
{
    public class SimpleFormMessagePresenter : IFormMessagePresenter
    {
        public void ShowInfo(string a_infoMessage)
        {
            UserMessage.ShowInfo(HttpUtility.HtmlEncode(a_infoMessage), string.Empty, string.Empty);
        }

        public void ShowInfo(string a_infoMessage, string a_controlClientId)
        {
            // Only the message text is encoded; the client id is inserted into the onClick script
            // unchanged.
            UserMessage.ShowInfo($"<a onClick=\"GetWindowFromFrame().FC('{a_controlClientId}'); return false;\">{HttpUtility.HtmlEncode(a_infoMessage)}</a>", string.Empty, string.Empty);
        }

        public void ShowError(string a_errorMessage)
        {
            UserMessage.ShowError(HttpUtility.HtmlEncode(a_errorMessage), string.Empty, string.Empty);
        }

        public void ShowError(string a_errorMessage, string a_controlClientId)
        {
	        var newErrorMessage = HttpUtility.HtmlEncode(a_errorMessage);

            // An empty or null client id falls back to the plain encoded message with no link.
            UserMessage.ShowError(string.IsNullOrEmpty(a_controlClientId) ? newErrorMessage :
                $"<a href=\"#\" onclick=\"GetWindowFromFrame().FC('{a_controlClientId}'); return false;\">{newErrorMessage}</a>", string.Empty);
        }
    }
}
