/*
 * Carries a client-side dirty flag across postbacks by re-emitting hidden field DDM_DATA_DIRTY_HF
 * at pre-render; MarkClean, if called earlier in the same request, forces it to "false".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Common.Web;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls
{
    internal class DataChangeVerificatorControl : WebControl 
    {
        internal WebMainForm Form { get; set; }

        internal void Initialize(WebMainForm a_form)
        {
            Form = a_form;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A missing field or any posted value but "true" yields "false"; Form must be set via
            // Initialize first.
            if (Page.Request.Form["DDM_DATA_DIRTY_HF"] == "true" && Context.Items["MARK_AS_CLEAN"] == null && Form.FirstTime != true)
                ClientScriptProxy.Current.RegisterHiddenField(this, "DDM_DATA_DIRTY_HF", "true");
            else
                ClientScriptProxy.Current.RegisterHiddenField(this, "DDM_DATA_DIRTY_HF", "false");
        }

        internal void MarkClean()
        {
            Context.Items["MARK_AS_CLEAN"] = new object();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Skips the outer element tag, writing only child content.
            RenderContents(writer);
        }
    }
}
