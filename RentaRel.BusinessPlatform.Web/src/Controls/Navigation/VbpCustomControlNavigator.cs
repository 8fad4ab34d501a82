/*
 * ControlNavigator that allows one navigation per control instance and renders itself as a bare
 * div carrying ClientID. The MoveTo handler is attached in OnInit and counts its calls.
 */
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls.Navigation.PageNavigation;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using EventArgNavigation = RentaRel.BusinessPlatform.Common.Navigation.EventArgNavigation;

namespace RentaRel.BusinessPlatform.Web.Controls.Navigation {
    public class VbpCustomControlNavigator : ControlNavigator {
        private int m_numberOfNavigations = 0;

        protected override void OnInit(System.EventArgs e) {
            base.OnInit(e);
            MoveTo += VbpCustomControlNavigator_MoveTo;
        }

        private int VbpCustomControlNavigator_MoveTo(int a_nCurrIndx, ref EventArgNavigation a_e) {
            ++m_numberOfNavigations;

            // A second MoveTo on the same instance throws NavigationException.
            if (m_numberOfNavigations > 1)
                throw new NavigationException(Resources.Lang.Web.WRamachJednejAkcjiDopuszczaSieTylkoJednaNawigacje);
                
            // The first navigation keeps the current index unchanged.
            return a_nCurrIndx;
        }

        public override void RenderBeginTag(HtmlTextWriter writer) {
            // Replaces the base begin tag; no CssClass or other attributes are written.
            writer.Write("<div id=\"{0}\">", ClientID);
        }

        public override void RenderEndTag(HtmlTextWriter writer) {
            writer.Write("</div>");
        }
    }
}
