using System.Text;
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public partial class DialogBoxControl
    {
        /// <summary>
        /// Registers, on the page handling the request, a confirmation whose OK runs <paramref name="functionToExecute"/>
        /// and then fires the action again; without <paramref name="cancelable"/> it has no cancel button, and
        /// <paramref name="closable"/> says whether it may be closed without an answer.
        /// </summary>
        public static void RegisterMyJs(string a_confirmationText, string a_titleText, string a_actionId, string a_actionData,
            bool cancelable, bool closable, string functionToExecute, bool a_waitForDocument = true)
        {
            var js = new StringBuilder();
            if (a_waitForDocument)
                js.Append("$(function(){");
            js.Append("var w=QUAVAZO.Utility.GetTopWindow();w.Web.Dialog.Confirm('")
              .Append(HttpUtility.JavaScriptStringEncode(a_confirmationText)).Append("', '")
              .Append(HttpUtility.JavaScriptStringEncode(a_titleText)).Append("', {");
            if (cancelable)
                js.AppendFormat("'{0}': function() {{ w.Web.Dialog.Hide(); }},", HttpUtility.JavaScriptStringEncode(Resources.Lang.CommonWeb.Anuluj));
            js.Append("'OK': function() { w.Web.Dialog.Hide(); ").Append(functionToExecute)
              .AppendFormat(" Dialog.FireAction('{0}', '{1}'); }}}}, '{2}', {3});", HttpUtility.JavaScriptStringEncode(a_actionId ?? string.Empty),
                  HttpUtility.JavaScriptStringEncode(a_actionData ?? string.Empty), HttpUtility.JavaScriptStringEncode(Resources.Lang.CommonWeb.Anuluj),
                  closable ? "true" : "false");
            if (a_waitForDocument)
                js.Append("});");
            Utility.JsArgumentsHelper.AddSimpleJs(HttpContext.Current.CurrentHandler as System.Web.UI.Page, js.ToString());
        }
    }
}
