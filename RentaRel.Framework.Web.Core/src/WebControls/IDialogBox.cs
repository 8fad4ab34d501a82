/*
 * Settings for a dialog: content (Title, Text and button texts), function names for OK, Cancel,
 * validation and invalid cases, size limits, modality, drag and resize flags, and postback
 * options. IDialogBoxMethod adds the client function accessor.
 */
using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDialogBox : IDialogBoxMethod
    {
        /// <summary> 
        /// Nadaje kontrolce standardowy wyglad
        /// </summary>
        eDialogType Type { get; set; }

       
        string ElementID { get; set; }

        string ClientEvent { get; set; }

        string Title { get; set; }

        string Text { get; set; }

        string OKText { get; set;}

        string CancelText { get; set; }

        /// <summary>
        /// OK and Cancel handlers are strings, not delegates; no server-side handler is declared
        /// here.
        /// </summary>
        string OKFunctionName { get; set; }

        string CancelFunctionName { get; set; }

        bool Modal { get; set; }

        bool AutoOpen { get; set; }

        /// <summary>
        /// BoxHeight and BoxWidth are plain ints, unlike the Unit sizes used elsewhere, so they
        /// carry no unit.
        /// </summary>
        int BoxHeight { get; set; }

        int BoxWidth { get; set; }

        int MaxHeight { get; set; }

        int MinHeight { get; set; }

        int MaxWidth { get; set; }

        int MinWidth { get; set; }

        bool Draggable { get;  set; }

        bool Resizable { get; set; }

        bool UsePostBack { get; set; }

        bool MainDialog { get; set; }

        string ValidateFunction { get; set; }

        bool InvalidPostBack { get; set; }

        string InvalidFunction { get; set; }
    }
}
