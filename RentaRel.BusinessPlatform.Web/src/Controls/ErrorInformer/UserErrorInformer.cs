/*
 * Builds the error panel shown to end users: an apology heading with a request to contact the
 * administrator, then application version, environment name, error id and error time. Unlike
 * AppErrorInformer it shows neither context information nor the exception text. Values come from
 * the ErrorInformer base properties, ExceptionContextManager.ApplicationVersion and
 * Environment.Name, and the HTML in each Label's Text is rendered as markup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Exceptions;
using RentaRel.Framework.Environment;
using Environment = RentaRel.Framework.Environment.Environment;

namespace RentaRel.BusinessPlatform.Web.Controls.ErrorInformer {
    public class UserErrorInformer : ErrorInformer {
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
        }

        protected string ExceptionTextId {
            get {
                // When no error id was recorded, the text of Guid.Empty is shown.
                return LastExceptionId != Guid.Empty ? LastExceptionId.ToString() : Guid.Empty.ToString();
            }
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();

            Panel errorContainer = new Panel();
            // pierwsza linia zawiera opis oraz wersje
            errorContainer.Controls.Add(new Label() { Text = "<h2>" + Resources.Lang.Web.PrzepraszamyWystapilBladWDzialaniuAplikacji + "<br/>", CssClass = "userWarningInformer" });
            // Closes the h2 opened by the previous Label, so these two Labels must stay adjacent
            // and in this order for the heading markup to balance.
            errorContainer.Controls.Add(new Label() { Text = "<span class='errorAdminContact'>" + Resources.Lang.Web.ProsimyOKontaktZAdministratoremSystemu + "</span></h2><br/>" });
            
            // Each row pairs an errorLabel caption ending in an em space with an errorInfo value
            // ending in a line break.
            errorContainer.Controls.Add(new Label() { Text = Resources.Lang.Web.WersjaAplikacji + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new Label() { Text = "<i>" + ExceptionContextManager.ApplicationVersion + "</i><br/>", CssClass = "errorInfo" });
            errorContainer.Controls.Add(new Label() { Text = Resources.Lang.Web.Srodowisko + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new Label() { Text = "<i>" + Environment.Name + "</i><br/>", CssClass = "errorInfo" });

            //Druga linia zawiera identyfikator bledu
            errorContainer.Controls.Add(new Label() { Text = Resources.Lang.Web.IdentyfikatorBledu + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new Label() { Text = "<i>" + ExceptionTextId + "</i><br/>", CssClass = "errorInfo" });

            // trzecia linia zawiera date wystąpienia bledu
            errorContainer.Controls.Add(new Label() { Text = Resources.Lang.Web.DataWystapieniaBledu + "&emsp;", CssClass = "errorLabel" });
            errorContainer.Controls.Add(new Label() { Text = "<i>" + LastExceptionDate + "</i><br/>", CssClass = "errorInfo" });

            Controls.Add(errorContainer);
        }
    }
}
