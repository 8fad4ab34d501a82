using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;

namespace RentaRel.BusinessPlatform.Common.Web
{
    public static class WebControlExtensions
    {
        /// <summary>
        /// Gives the control the CSS class: a control that manages its classes (<see cref="IStylableControl"/>) adds it,
        /// another has its CssClass replaced; nothing for no control.
        /// </summary>
        public static void SetCssClass(this WebControl a_control, string a_cssClass)
        {
            if (a_control is IStylableControl stylable)
                stylable.AddClass(a_cssClass);
            else if (a_control != null)
                a_control.CssClass = a_cssClass;
        }
    }
}
