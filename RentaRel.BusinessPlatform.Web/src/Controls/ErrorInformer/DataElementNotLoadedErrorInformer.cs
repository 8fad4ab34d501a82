/*
 * Shows one userMessageInformer Label holding the message of the exception given to the
 * constructor.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Controls.ErrorInformer {
    public class DataElementNotLoadedErrorInformer : ErrorInformer {
        private readonly Exception _exception;
        public DataElementNotLoadedErrorInformer() {
        }

        public DataElementNotLoadedErrorInformer(Exception exception) {
            _exception = exception;
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();

            // With the parameterless constructor or a null exception, the
            // WystapilBladPodczasWczytywaniaElementuZeStrukturyDanych resource is shown in place
            // of a message.
            this.Controls.Add(new Label() { Text = _exception?.Message ?? Resources.Lang.Web.WystapilBladPodczasWczytywaniaElementuZeStrukturyDanych, CssClass = "userMessageInformer" });
        }
    }
}
