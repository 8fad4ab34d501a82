/*
 * Builds the technical error panel shown after a failure as Labels inside one Panel: a heading,
 * application version, environment name, error id, error time, formatted context information and
 * the full exception text. The values come from the ErrorInformer base properties, which read the
 * request's stored or last server error and ExceptionContextManager, and from Environment.Name.
 * Label text is rendered without encoding, so the HTML tags joined into each Text reach the page
 * as markup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Exceptions;
using RentaRel.Framework.Environment;
using RentaRel.Framework.Exceptions.Formatter;
using Environment = RentaRel.Framework.Environment.Environment;

namespace RentaRel.BusinessPlatform.Web.Controls.ErrorInformer {
    public class AppErrorInformer : ErrorInformer {
        #region Properties
        /// <summary>
        /// With an exception present, the HtmlFormat output goes into a pre with pre-wrap, so long
        /// lines wrap and line breaks are kept; without one, the BrakWyjatku resource is shown in a
        /// plain pre.
        /// </summary>
        protected string ExceptionText {
            get {
                if (LastException != null) {
                    var exceptionInfo = "<pre style=\"white-space: pre-wrap;\">" + LastException.HtmlFormat() + "</pre>";
                    return exceptionInfo;
                } else {
                    return "<pre>" + Resources.Lang.Web.BrakWyjatku + "</pre>";
                }
            }
        }

        /// <summary>
        /// Yields the error id as text; when no id was recorded, the text of Guid.Empty is shown
        /// instead.
        /// </summary>
        protected string ExceptionTextId {
            get {
                return LastExceptionId != Guid.Empty ? LastExceptionId.ToString() : Guid.Empty.ToString();
            }
        }
        #endregion

        protected override void CreateChildControls() {
            base.CreateChildControls();

            Panel errorContainer = new Panel() { CssClass = "error-container" };
            // pierwsza linia zawiera opis oraz wersje
            errorContainer.Controls.Add(new Label() { Text = "<h2>" + Resources.Lang.Web.WystapilBladAplikacji + "</h2><br/>", CssClass = "errorLabel" });

            // Each row pairs an errorLabel caption ending in an em space with an errorInfo value
            // ending in a line break.
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = Resources.Lang.Web.WersjaAplikacji + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = "<i>" + ExceptionContextManager.ApplicationVersion + "</i><br/>", CssClass = "errorInfo" });
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = Resources.Lang.Web.Srodowisko + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = "<i>" + Environment.Name + "</i><br/>", CssClass = "errorInfo" });

            //Druga linia zawiera identyfikator bledu
            errorContainer.Controls.Add(new Label() { Text = Resources.Lang.Web.IdentyfikatorBledu + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new Label() { Text = "<i>" + ExceptionTextId + "</i><br/>", CssClass = "errorInfo" });

            // trzecia linia zawiera date wystąpienia bledu
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = Resources.Lang.Web.DataWystapieniaBledu + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = "<i>" + LastExceptionDate + "</i><br/>", CssClass = "errorInfo" });
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = LastExceptionContextInfo + "<br/>", CssClass = "errorInfo" });
            // The exception text carries the extra codeContainer class besides errorInfo.
            errorContainer.Controls.Add(new System.Web.UI.WebControls.Label() { Text = ExceptionText, CssClass = "errorInfo codeContainer" });
            

            Controls.Add(errorContainer);
        }
    }
}
