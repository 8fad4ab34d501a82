/*
 * Composite control base that can suppress its own rendering through ShoudlRender. At pre-render
 * it records its type in Page.Items and emits page-wide AppPath and GlobalAjaxHandling script
 * variables once per page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.Errors;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class BaseWebControl : CompositeControl,IPartialRender
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Page.Items, keyed by control type, records which control types appear on the page;
            // the Contains check avoids a duplicate-key error when several instances exist.
            if (!Page.Items.Contains(GetType()))
                Page.Items.Add(GetType(), string.Empty);

            // The empty startup script named StartupProperties serves as a once-per-page flag. The
            // first control that passes the checks emits the variables, and with ApplicationPath /
            // it writes var AppPath=''. It then registers the flag so later controls skip this
            // step. If AjaxExceptionFactory.Instance is null the flag is never set, and later
            // controls try again.
            if (!Page.ClientScript.IsStartupScriptRegistered("StartupProperties") &&
                WebUtility.GetAssembly(ResourceVersion.ModuleName) != null && HttpContext.Current!= null
                 && HttpContext.Current.Request != null)
            {
                if (AjaxExceptionFactory.Instance != null)
                {
                    var js = "var AppPath='" + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') +
                             "', GlobalAjaxHandling=" + AjaxExceptionFactory.Instance.ClientExceptionHandler +
                             ";";
                    JsArgumentsHelper.AddSimpleJs(Page, js);
                    Page.ClientScript.RegisterStartupScript(typeof (Page), "StartupProperties", string.Empty, false);
                }
            }
        }

        public virtual bool ShoudlRender { get; set; } = true;


        protected override void Render(HtmlTextWriter writer)
        {
            if (this.ShoudlRender)
            {
                base.Render(writer);
            }
        }
    }
}
