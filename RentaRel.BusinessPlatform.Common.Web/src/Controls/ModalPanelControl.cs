/*
 * Renders the control's content inside a hidden div, followed by a script that turns that div into
 * a Kendo window configured from the control's size, behaviour, title, Url and client event
 * settings. The script then adds show, hide and setUrl functions to the div element, which
 * ClientShowFunction and ClientHideFunction call by ClientID. show keeps a callback on the
 * element, and hide invokes it with the element's returnValue before closing.
 */
using RentaRel.BusinessPlatform.Common.ControlInterfaces;
using System.Web.UI.WebControls;
using System;
using System.Web.UI;
using Newtonsoft.Json.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class ModalPanelControl : WebControl, IModalPanel, IModalPanelMethod
    {
        public bool Modal { get; set; }

        public bool AutoOpen { get; set; }

        public int BoxHeight { get; set; }

        public int BoxWidth { get; set; }

        public int MaxHeight { get; set; }

        public int MinHeight { get; set; }

        public int MaxWidth { get; set; }

        public int MinWidth { get; set; }

        public bool Draggable { get; set; }

        public bool Resizable { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Method that will be called before modal window will be closed
        /// <para>Parameter is the window's close event</para>
        /// <para>if this method returns false then the window stays open</para>
        /// </summary>
        public string ClientBeforeCloseEvent { get; set; }

        /// <summary>
        /// Method that will be called after modal window will be closed
        /// <para>Parameter is the window's deactivate event</para>
        /// </summary>
        public string ClientCloseEvent { get; set; }

        public Uri Url { get; set; }

        public string Callback { get; set; }

        /// <summary>
        /// Callback is inserted verbatim as the argument, so an empty or null Callback yields
        /// show();.
        /// </summary>
        public string ClientShowFunction
        {
            get
            {
                return "document.getElementById('" + ClientID + "').show(" + Callback + ");";
            }
        }

        public string ClientHideFunction
        {
            get
            {
                return "document.getElementById('" + ClientID + "').hide();";
            }
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // ClientBeforeCloseEvent is wrapped so that its handler returning exactly false
            // prevents the close event and keeps the window open. ClientCloseEvent is passed
            // through as a raw function reference.
            DialogBoxWeb2Option options = new DialogBoxWeb2Option
            {
                AspControlClientID = this.ClientID,
                EncodeContent = true,
                Title = Title,
                AutoOpen = AutoOpen,
                Height = BoxHeight,
                Width = BoxWidth,
                Draggable = Draggable,
                Resizable = Resizable,
                Modal = Modal,
                BeforeClose = ClientBeforeCloseEvent != null ? new JRaw("function(e){ if (" + ClientBeforeCloseEvent + "(e) === false) e.preventDefault(); }") : null,
                Close = ClientCloseEvent != null ? new JRaw(ClientCloseEvent) : null,
                Url = Url,
            };
            
            // Zero means not set, in which case the option stays null instead of sending a size of
            // 0.
            if (this.MaxHeight != 0)
                options.MaxHeight = MaxHeight;
            if (this.MinHeight != 0)
                options.MinHeight = MinHeight;
            if (this.MaxWidth != 0)
                options.MaxWidth = MaxWidth;
            if (this.MinWidth != 0)
                options.MinWidth = MinWidth;

            writer.Write("<div><div id=\"{0}\" name=\"{0}\" style=\"display:none\" type=\"modalWindow\">", ClientID);
            base.Render(writer);
            writer.Write("</div></div>");
            writer.Write("<script language=\"javascript\" type=\"text/javascript\">");
            writer.Write("(function(){");
            // wnd is local to this function, so each panel on the same page keeps its own window
            // in its show, hide and setUrl closures.
            writer.WriteLine(@"var wnd = $(""#{0}"").kendoWindow({1}).data('kendoWindow');", ClientID, options);
            // The options object enters the kendoWindow call above through its string form.
            // Centring happens once, when the script runs, not on each show.
            writer.WriteLine("wnd.center();");
            writer.Write("var modalWindow = document.getElementById('{0}');", ClientID);
            writer.Write("modalWindow.show = function(callback){\n");
            // The callback is stored on the element so that hide, called as modalWindow.hide(),
            // can reach it through this.
            writer.WriteLine(@"var elemen = $(""#{0}""); elemen[0].callback = callback;", ClientID);
            writer.WriteLine("wnd.open();");
            writer.Write("};");
            writer.Write("modalWindow.hide = function(){");
            // hide calls the callback with returnValue before closing. A callback given to one
            // show stays on the element until the next show replaces it, even with undefined.
            writer.WriteLine("\nif(this.callback != null) {{\nthis.callback(this.returnValue)}}; wnd.close();");
            writer.Write("};");
            writer.Write("modalWindow.setUrl = function(url){");
            // Only the stored url option changes; nothing here reloads or reopens the window.
            writer.WriteLine("wnd.options.url = url;");
            writer.Write("}");
            writer.Write(";})();");
            writer.Write("</script>");
        }
    }
}
