/*
 * Display modes for IFromToPicker.DisplayMode; Button is the zero default value.
 */
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum FromToPickerDisplayModes
    {
        Button,
        ImageButton,
        ExtendedButton,
        AutoPopup,
        Inline
    }
    

}
