using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Whether the calendar opens from the text box, from a button, or stays shown on the page.
    /// </summary>
    public enum DatePickerDisplayModes
    {
        Popup,
        Button,
        Inline,
        // Names callers use for the popup forms: date only (plain or as one end of a range), and date
        // with the picker's buttons.
        DateOnly = Popup,
        NormalDate = Popup,
        Range = Popup,
        Controls = Button
    }
}
