/*
 * Acts as the post-back target for add and delete buttons in a repeating form section. Each
 * button's command is packed into the post-back argument. When the page posts back, that argument
 * is decoded and either the add callback or the delete callback, both supplied at construction, is
 * invoked.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    public class PostBackControl : Panel, IPostBackContainer, IPostBackEventHandler
    {
        private readonly Action _addNewElement;
        private readonly Action<int, int> _deleteElement;
        private Control _bodyControl;

        public PostBackControl(Action addNewElement, Action<int, int> deleteElement, Control bodyControl)
        {
            _addNewElement = addNewElement;
            _deleteElement = deleteElement;
            _bodyControl = bodyControl;
        }

        public PostBackOptions GetPostBackOptions(IButtonControl buttonControl)
        {
            // The argument has the shape CommandName$CommandArgument&ClientID, for example
            // "DEL$2,3&" followed by the body control's client id.
            return new PostBackOptions(this, buttonControl.CommandName+"$"+buttonControl.CommandArgument + "&" + _bodyControl.ClientID)
            {
                RequiresJavaScriptProtocol = true,
            };
        }

        protected override void OnPreRender(EventArgs e)
        {
            Attributes["id"] = ClientID;
            base.OnPreRender(e);
        }

        public void RaisePostBackEvent(string eventArguments)
        {
            // Only the text before the first '&' is used. The button name is what precedes the
            // first '$', and the argument is everything after it.
            var action = eventArguments.Split('&').FirstOrDefault();
            var button = action.Substring(0, action.IndexOf('$'));
            var argument = action.Substring(action.IndexOf('$') + 1);
            if (button.Equals("ADD"))
            {
                _addNewElement();
                return;
            }
            if (button.Equals("DEL"))
            {
                // "2,3" splits at the first comma into posX 2 and posY 3. A command name other
                // than ADD or DEL does nothing.
                var posX = int.Parse(argument.Substring(0, argument.IndexOf(',')));
                var posY = int.Parse(argument.Substring(argument.IndexOf(',') + 1));
                _deleteElement(posX, posY);
            }
        }

        /// <summary>
        /// Both tag methods are empty, so the panel emits no wrapping element and only its children
        /// render.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }
        
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }
    }
}
