/*
 * Shows one Label with the ConcurentSaveErrorText resource, styled as userMessageInformer, after
 * the base child controls are created.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Controls.ErrorInformer {
    public class ConcurentSaveErrorInformer : ErrorInformer {
        protected override void CreateChildControls() {
            base.CreateChildControls();

            this.Controls.Add(new Label() { Text = Resources.Lang.Web.ConcurentSaveErrorText, CssClass = "userMessageInformer" });
        }
    }
}
