/*
 * Settings for a modal panel that can show a Uri: modality, auto-open, size limits, drag and
 * resize flags, title, client close hooks, and an Ajax mode with a type and callback.
 */
using System;
using RentaRel.Framework.Web.Core.Navigation.PageNavigator;


namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IModalPanel
    {
        bool Modal { get; set; }

        bool AutoOpen { get; set; }

        int BoxHeight { get; set; }

        int BoxWidth { get; set; }

        int MaxHeight { get; set; }

        int MinHeight { get; set; }

        int MaxWidth { get; set; }

        int MinWidth { get; set; }

        bool Draggable { get; set; }

        bool Resizable { get; set; }

        string Title { get; set; }

        string ClientBeforeCloseEvent { get; set; }

        string ClientCloseEvent { get; set; }

        Uri Url { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset is different from false.
        /// </summary>
        bool? AjaxMode { get; set; }

        eAjaxType AjaxType { get; set; }

        string Callback { get; set; }
    }
}
