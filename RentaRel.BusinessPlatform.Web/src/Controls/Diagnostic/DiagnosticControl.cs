/*
 * Shows a diagnostic panel on a page only when the security configuration's error level is
 * ERROR_PAGE. SetData picks, at run time, the IDiagnosticInfoBuilder registered for the navigation
 * argument's actual type. That builder produces a DiagnosticInfoElement table, which is wrapped in
 * a div, and the client Diagnostic.Setup call is registered with the control and div ids. The
 * panel is built at most once per control instance, because m_control stays set after the first
 * success.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.Controls.Diagnostic
{
    public class DiagnosticControl : BaseWebControl
    {
        #region Delegacje

        public delegate bool AdditionalCondition();

        #endregion

        #region Metody publiczne

        public void SetData(EventArgNavigation a_eventArgNavigation, Control a_control)
        {
            // The dynamic cast binds Initialize<T> to the argument's runtime type. A
            // ListNavigationData argument therefore resolves
            // IDiagnosticInfoBuilder<ListNavigationData> rather than a builder for the base type.
            if (IsDiagnosticMode() && m_control == null && a_eventArgNavigation != null && Initialize((dynamic)a_eventArgNavigation, a_control))
            {
                RenderJavaScript();
                HtmlGenericControl div = new HtmlGenericControl("div");
                div.ID = m_divId;
                div.Controls.Add(m_control);
                Controls.Add(div);
            }
        }
        #endregion

        #region Metody chronione

        protected override void CreateChildControls()
        {
            Style[HtmlTextWriterStyle.Position] = "fixed";
            // With fixed positioning at 2000px above the viewport, the panel is off-screen as
            // rendered.
            Style[HtmlTextWriterStyle.Top] = "-2000px";
            Style[HtmlTextWriterStyle.Padding] = "3px";
            CssClass = "DiagnosticWindow";
        }

        #endregion

        #region Metody prywatne

        private bool Initialize<T>(T a_eventArgNavigation, Control a_control) where T : EventArgNavigation
        {
            IDiagnosticInfoBuilder<T> diagnosticInfoBuilder;

            try
            {
                // If no builder can be resolved for T, the exception is swallowed and no panel is
                // added.
                diagnosticInfoBuilder = ObjectBuilder.GetInstance<IDiagnosticInfoBuilder<T>>();
            }
            catch
            {
                return false;
            }

            if (diagnosticInfoBuilder.DisplayDiagnosticInfoCondition(a_eventArgNavigation))
            {
                try
                {
                    m_control = diagnosticInfoBuilder.GetInfo(a_eventArgNavigation, a_control);
                }
                catch (Exception exception)
                {
                    // A failing builder is logged and replaced by its exception table, so the
                    // panel still appears and carries the error message.
                    Logger.LogError(Lang.Web.BladOkienkaDiagnostycznego, exception);
                    m_control = diagnosticInfoBuilder.GetExceptionInfo(exception);
                }
            }

            // This is false when the builder's condition rejected the argument or GetInfo returned
            // null, so SetData then adds nothing.
            return m_control != null;
        }

        private void RenderJavaScript()
        {
            JsArgumentsHelper.AddDomReady(Page, "Diagnostic.Setup('" + ClientID + "', '" + Lang.Web.OknoDiagnostycznieNieMozeZostacWyswietlone + "','" + m_divId + "');");
        }

        #endregion
        /// <summary>
        /// It is static so callers can test the mode without an instance, and it reads the
        /// configuration on every call.
        /// </summary>
        public static bool IsDiagnosticMode()
        {
            return ObjectBuilder.GetInstance<ISecurityWebConfiguration>().ErrorLevel == ErrorLevel.ERROR_PAGE;
        }

        private DiagnosticInfoElement m_control;
        /// <summary>
        /// This is the id of the wrapper div, and it is also passed to Diagnostic.Setup.
        /// </summary>
        string m_divId = "DiagnosticDiv";
    }
}
// ReSharper restore InconsistentNaming
