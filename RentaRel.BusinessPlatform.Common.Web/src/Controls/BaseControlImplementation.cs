/*
 * Base class for control logic outside the page that decides whether the current request is aimed
 * at a given client-side control, and offers empty lifecycle hooks for subclasses to override. A
 * GET matches when a request header named after ScriptClientID, lowercased, equals the control's
 * client ID. A postback matches on a form field with that exact name.
 */
using System;
using System.Globalization;
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class BaseControlImplementation
    {
        public const string ScriptClientID = "AspControlClientID";

        public static bool IsMyGet(string clientId)
        {
            return HttpContext.Current.Request.Headers[ScriptClientID.ToLower(CultureInfo.CurrentCulture)] == clientId;
        }

        public static bool IsMyPostBack(string clientId)
        {
            return HttpContext.Current.Request.Form[ScriptClientID] == clientId;
        }

        public virtual void OnLoad(EventArgs e)
        { }

        public virtual void OnPreRender(EventArgs e)
        { }

        public virtual void OnPreRenderComplete(EventArgs e)
        {}

        private string _appPath;
        protected string ApplicationPath
        {
            get
            {
                return _appPath ?? (_appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/'));
            }
        }

        public BaseWebControl Parent { get; set; }
    }
}
