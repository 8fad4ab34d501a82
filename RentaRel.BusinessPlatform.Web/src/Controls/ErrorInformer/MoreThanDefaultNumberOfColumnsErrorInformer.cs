/*
 * Shows one userMessageInformer Label whose text is the MoreThanDefaultNumberOfColumnsText
 * resource formatted with the column count passed to the constructor.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Controls.ErrorInformer {
    public class MoreThanDefaultNumberOfColumnsErrorInformer : ErrorInformer {
        public int DefaultColumnsNumber { get; }
        public MoreThanDefaultNumberOfColumnsErrorInformer(int defaultColumnsNumber) {
            this.DefaultColumnsNumber = defaultColumnsNumber;
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();

            // string.Format inserts DefaultColumnsNumber at the resource's placeholder, so the
            // message states the count this control was built with.
            this.Controls.Add(new Label() { Text = string.Format(Resources.Lang.Web.MoreThanDefaultNumberOfColumnsText, DefaultColumnsNumber), CssClass = "userMessageInformer" });
        }
    }
}
