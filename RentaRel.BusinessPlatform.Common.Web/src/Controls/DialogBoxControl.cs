/*
 * Turns a dialog description into client script. Render binds a namespaced handler on the element
 * named by ElementID and defines a client function that opens Web.Dialog.Confirm. The buttons for
 * that dialog are built from Type, OKText, CancelText and the OK and Cancel function names. The
 * handler calls the client function, gated by ValidateFunction when one is set, and pressing OK
 * can also post back. The static RegisterMyJs builds a separate two-button confirmation on the top
 * window that fires an action, without a control instance.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Common.ControlInterfaces;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public partial class DialogBoxControl : WebControl
    {
        public DialogType Type { get; set; }

        public string ElementID { get; set; }

        public string OKFunctionName { get; set; }

        public string CancelFunctionName { get; set; }

        public bool AutoOpen { get; set; }

        public int MaxHeight { get; set; }
        public int MinHeight { get; set; }
        public int MaxWidth { get; set; }
        public int MinWidth { get; set; }

        public bool UsePostBack { get; set; }
        public bool UsePostBackDirectly { get; set; }
        public string OkAdditionalJs { get; set; }
        public string ClientFunction { get; set; }
        public bool MainDialog { get; set; }
        public bool RenderOnDomReady { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // The client function name comes from ElementID, e.g. "btnSave" gives DoSth_btnSave;
            // the handler below and the function defined at the end of Render must agree on it.
            ClientFunction = "DoSth_" + ElementID;
            if (!string.IsNullOrEmpty(ElementID))
            {
                // Calling off before on with the .doSth namespace removes a handler bound by an
                // earlier run of this script, so repeated registration does not open the dialog
                // twice, and other handlers on the same event are untouched. With ClientEvent
                // "click" this yields .off('click.doSth').on('click.doSth', .
                var action = ".off('" + ClientEvent + ".doSth').on('" + ClientEvent + ".doSth', ";
                StringBuilder clickBuilder = new StringBuilder();
                if (!string.IsNullOrEmpty(ValidateFunction))
                {
                    // With InvalidPostBack, a failed check makes the handler return nothing, so
                    // jQuery does not block the element's default action; a passed check opens the
                    // dialog and returns false.
                    if (InvalidPostBack)
                        clickBuilder.AppendFormat("$(\"#{0}\"){1}function(e){{if({3}()){{{2}(e,'{0}');return false;}}}});", ElementID, action, ClientFunction, ValidateFunction);
                    else if (!string.IsNullOrEmpty(InvalidFunction))
                        clickBuilder.AppendFormat("$(\"#{0}\"){1}function(e){{if({3}()){{{2}(e,'{0}');}}else{{{4}();}};return false;}});", ElementID, action, ClientFunction, ValidateFunction, InvalidFunction);
                    else
                        clickBuilder.AppendFormat("$(\"#{0}\"){1}function(e){{if({3}()){{{2}(e,'{0}');}};return false;}});", ElementID, action, ClientFunction, ValidateFunction);
                }
                else
                {
                    // Without validation, every event opens the dialog and the default action is
                    // always cancelled.
                    clickBuilder.AppendFormat("$(\"#{0}\"){1}function(e){{{2}(e,'{0}');return false;}});", ElementID, action, ClientFunction);
                }
                Utility.JsArgumentsHelper.AddSimpleJs(Page, clickBuilder.ToString(), RenderOnDomReady);
            }

            StringBuilder textBuilder = new StringBuilder();
            // Direct mode passes ElementID itself as the postback target, e.g.
            // __doPostBack('btnSave');. Otherwise the target is read from the element's name
            // attribute when OK is pressed.
            var strPostBack = UsePostBackDirectly ? "__doPostBack('" + ElementID + "');" : "__doPostBack($(\"#" + ElementID + "\").attr(\"name\"),\"\");";

            // Direct postback implies postback, and the property itself is changed, so it stays
            // true for later renders of this instance.
            UsePostBack |= UsePostBackDirectly;

            // Warning and Info produce the same single-button object keyed by OKText. For OKText
            // "OK", OKFunctionName "f" and no postback it is
            // {'OK':function(){Web.Dialog.Hide();f();}}; with neither set, OK maps straight to
            // Web.Dialog.Hide.
            if (Type == DialogType.Warning)
            {


                if (UsePostBack)
                {
                    if (!string.IsNullOrEmpty(OKFunctionName))
                    {
                        textBuilder.AppendFormat("{{'{2}':function(){{Web.Dialog.Hide();{0}();{1}}}}}", OKFunctionName, strPostBack, OKText);
                    }
                    else
                    {
                        textBuilder.AppendFormat("{{'{1}':function(){{Web.Dialog.Hide();{0}}}}}", strPostBack, OKText);
                    }
                }
                else if (!string.IsNullOrEmpty(OKFunctionName))
                {
                    textBuilder.AppendFormat("{{'{1}':function(){{Web.Dialog.Hide();{0}();}}}}", OKFunctionName, OKText);
                }
                else
                {
                    textBuilder.AppendFormat("{{'{0}':Web.Dialog.Hide}}", OKText);
                }

            }
            if (Type == DialogType.Info)
            {
                if (UsePostBack)
                {
                    if (!string.IsNullOrEmpty(OKFunctionName))
                    {
                        textBuilder.AppendFormat("{{'{2}':function(){{Web.Dialog.Hide();{0}();{1}}}}}", OKFunctionName, strPostBack, OKText);
                    }
                    else
                    {
                        textBuilder.AppendFormat("{{'{1}':function(){{Web.Dialog.Hide();{0}}}}}", strPostBack, OKText);
                    }
                }
                else if (!string.IsNullOrEmpty(OKFunctionName))
                {
                    textBuilder.AppendFormat("{{'{1}':function(){{Web.Dialog.Hide();{0}();}}}}", OKFunctionName, OKText);
                }
                else
                {
                    textBuilder.AppendFormat("{{'{0}':Web.Dialog.Hide}}", OKText);
                }

            }
            // Both confirmation types build Cancel first, then OK, then the closing brace;
            // OkAdditionalJs runs before OKFunctionName only in the postback forms.
            if (Type == DialogType.Confirmation || Type == DialogType.ConfirmationHiddenCancel)
            {
                if (!string.IsNullOrEmpty(CancelFunctionName))
                {
                    textBuilder.AppendFormat("{{'{1}':function(){{Web.Dialog.Hide();{0}();}}", CancelFunctionName, CancelText);
                }
                else
                {
                    textBuilder.AppendFormat("{{'{0}':Web.Dialog.Hide", CancelText);
                }
                if (UsePostBack)
                {
                    if (!string.IsNullOrEmpty(OKFunctionName))
                    {
                        textBuilder.AppendFormat(",'{3}':function(){{Web.Dialog.Hide();{0};{1}();{2}}}", OkAdditionalJs, OKFunctionName, strPostBack, OKText);
                    }
                    else
                    {
                        textBuilder.AppendFormat(",'{2}':function(){{Web.Dialog.Hide();{0};{1}}}", OkAdditionalJs, strPostBack, OKText);
                    }
                }
                else if (!string.IsNullOrEmpty(OKFunctionName))
                {
                    textBuilder.AppendFormat(",'{1}':function(){{Web.Dialog.Hide();{0}();}}", OKFunctionName, OKText);
                }
                else
                {
                    textBuilder.AppendFormat(",'{0}':Web.Dialog.Hide", OKText);
                }

                textBuilder.Append("}");

            }

            // Any other Type leaves the builder empty, so the client function passes null as the
            // button set.
            if (string.IsNullOrEmpty(textBuilder.ToString()))
            {
                textBuilder.Append("null");
            }
            // Text, Title and the trailing OKText are escaped for single-quoted JavaScript
            // strings, while the button object is inserted as built.
            Utility.JsArgumentsHelper.AddSimpleJs(Page, string.Format("function {0}(e){{Web.Dialog.Confirm('{1}', '{2}', {3}, '{4}');}}",
                                                                      ClientFunction,
                                                                      HttpUtility.JavaScriptStringEncode(Text),
                                                                      HttpUtility.JavaScriptStringEncode(Title),
                                                                      textBuilder,
                                                                      HttpUtility.JavaScriptStringEncode(OKText)),
                                                                        RenderOnDomReady);
        }

        /// <summary>
        /// Event name used in the off/on binding; a different event such as change still gets the
        /// .doSth namespace.
        /// </summary>
        public string ClientEvent { get; set; } = "click";

        /// <summary>
        /// Takes the page from the current request's handler, so there is a page to register on
        /// only while a Page is handling the request.
        /// </summary>
        public static void RegisterMyJs(string a_confirmationText, string a_titleText, string a_actionId, string a_actionData, bool a_return, bool a_waitForDocument, string a_additionalJs)
        {
            string jsString = GetMyJS(a_confirmationText, a_titleText, a_actionId, a_actionData, a_return, a_waitForDocument, a_additionalJs);

            Utility.JsArgumentsHelper.AddSimpleJs(HttpContext.Current.CurrentHandler as System.Web.UI.Page, jsString);
        }

        /// <summary>
        /// Cancel hides the top window's dialog. OK hides it, runs a_additionalJs and then calls
        /// Dialog.FireAction with the action id and the escaped action data; the id becomes empty
        /// when null and is not escaped.
        /// </summary>
        private static string GetMyJS(string a_confirmationText, string a_titleText, string a_actionId, string a_actionData, bool a_return, bool a_waitForDocument, string a_additionalJs)
        {
            var result = new StringBuilder();
            // Waiting for the document wraps everything in a jQuery ready callback, which is
            // closed at the end.
            if (a_waitForDocument)
                result.Append("$(function(){");
                  
            // The confirmation text, title and action data are escaped for a single-quoted
            // JavaScript string.
            result.AppendFormat("QUAVAZO.Utility.GetTopWindow().Web.Dialog.Confirm('{0}', '{1}', {{'{2}': function() {{ QUAVAZO.Utility.GetTopWindow().Web.Dialog.Hide(); }},'OK': function() {{ QUAVAZO.Utility.GetTopWindow().Web.Dialog.Hide(); ", HttpUtility.JavaScriptStringEncode(a_confirmationText), HttpUtility.JavaScriptStringEncode(a_titleText), "Anuluj");
            if(!string.IsNullOrEmpty(a_additionalJs))
                result.Append(a_additionalJs);
      
            result.AppendFormat(" Dialog.FireAction('{0}', '{1}'); }}}}, 'Anuluj');", (a_actionId ?? string.Empty), HttpUtility.JavaScriptStringEncode(a_actionData));

            // When both flags are set, return false lands inside the ready callback, e.g.
            // $(function(){...Confirm(...);return false;});.
            if (a_return)
                result.Append("return false;");

            if (a_waitForDocument)
                result.Append("});");
            return result.ToString();
        }

        public string Title { get; set; } = string.Empty;

        public string Text { get; set; } = string.Empty;

        public string OKText { get; set; } = CommonWeb.OK;

        public string CancelText { get; set; } = CommonWeb.Anuluj;

        public bool Modal { get; set; } = true;

        public int BoxHeight { get; set; } = 200;

        public int BoxWidth { get; set; } = 300;
        
        public bool Draggable { get; set; } = true;

        public bool Resizable { get; set; } = true;

        public string ValidateFunction { get; set; } = string.Empty;

        /// <summary>
        /// True by default, so a failed ValidateFunction leaves the element's default action to
        /// run.
        /// </summary>
        public bool InvalidPostBack { get; set; } = true;

        /// <summary>
        /// Called on failed validation only when InvalidPostBack is false.
        /// </summary>
        public string InvalidFunction { get; set; } = string.Empty;
    }
}
