using System;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web
{
    /// <summary>
    /// Registers scripts and hidden fields through the ScriptManager, so that they also reach the page after a
    /// partial (UpdatePanel) post-back; on a page without a ScriptManager, through the page's ClientScript.
    /// </summary>
    public class ClientScriptProxy
    {
        public static ClientScriptProxy Current { get; } = new ClientScriptProxy();

        public void RegisterClientScriptBlock(Control control, Type type, string key, string script, bool addScriptTags)
        {
            ScriptManager.RegisterClientScriptBlock(control, type, key, script, addScriptTags);
        }

        public bool IsClientScriptBlockRegistered(Control control, Type type, string key)
        {
            return control.Page.ClientScript.IsClientScriptBlockRegistered(type, key);
        }

        public void RegisterStartupScript(Control control, Type type, string key, string script, bool addScriptTags)
        {
            ScriptManager.RegisterStartupScript(control, type, key, script, addScriptTags);
        }

        public void RegisterHiddenField(Control control, string name, string value)
        {
            ScriptManager.RegisterHiddenField(control, name, value);
        }

        public string GetPostBackEventReference(Control control, string argument)
        {
            return control.Page.ClientScript.GetPostBackEventReference(control, argument);
        }
    }
}
