/*
 * Renders an empty div with a fixed id and queues a DOM-ready script that adds every message from
 * four lists to the client, each tagged with a severity letter (E, W, S or I). When
 * RenderMessageOnOwnBox is true, the script first emits setup calls that point the client Message
 * element at that div. The page therefore gets the messages only through the script, never as
 * markup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    /// <summary>
    /// Kontrolka wyświetlająca komunikaty użytkownikowi
    /// </summary>
    public class UserMessagesControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// The same id is written into the div and into the Message.Element assignment, so the two
        /// must stay equal.
        /// </summary>
        private readonly string ControlId = "DocumentMessage";

        public List<string> Errors { get; } = new List<string>();

        public List<string> Warnings { get; } = new List<string>();

        public List<string> Shields { get; } = new List<string>();
        public List<string> Infos { get; } = new List<string>();
        /// <summary>
        /// Wskazuje, czy komunikaty powinny być wyświetlane w oddzielnym boxie
        /// </summary>
        public bool RenderMessageOnOwnBox { get; set; } = true;

        protected override void Render(HtmlTextWriter writer)
        {
            var sbJs = new StringBuilder();
            // When false, no setup calls are emitted, and the messages go to whatever
            // Message.Element the client already uses.
            if (RenderMessageOnOwnBox)
            {
                sbJs.AppendFormat("Message.Element = '{0}';", ControlId);
                sbJs.AppendFormat("CreateUserMessageContainer();");
                sbJs.AppendFormat("Web.ClearMessages();");
                sbJs.AppendFormat("RenderUserMessagesStartItems();");
            }
            // Distinct drops repeated texts within one list, so adding "Saved" twice yields a
            // single call. JavaScriptStringEncode escapes quotes so a message cannot close the
            // single-quoted literal.
            Errors.Distinct().ForEach(x => sbJs.Append("Message.AddMessage('E', '" + System.Web.HttpUtility.JavaScriptStringEncode(x) + "');"));
            Warnings.Distinct().ForEach(x => sbJs.Append("Message.AddMessage('W', '" + System.Web.HttpUtility.JavaScriptStringEncode(x) + "');"));
            Shields.Distinct().ForEach(x => sbJs.Append("Message.AddMessage('S', '" + System.Web.HttpUtility.JavaScriptStringEncode(x) + "');"));
            Infos.Distinct().ForEach(x => sbJs.Append("Message.AddMessage('I', '" + System.Web.HttpUtility.JavaScriptStringEncode(x) + "');"));
            // The script runs on DOM ready, by which time the div written below is in the page.
            JsArgumentsHelper.AddDomReady(Page, sbJs.ToString());
            writer.Write("<div id=\"" + ControlId + "\"></div>");
        }
    }
}
