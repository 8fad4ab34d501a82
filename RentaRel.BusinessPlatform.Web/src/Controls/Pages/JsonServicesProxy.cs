using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web.Controls.Pages;

using RentaRel.Framework;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Services.JSon;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages
{
	/// <summary>
	/// Strona systemowa generująca dynamicznie proxy do serwisów JSON.
	/// </summary>
	public class JsonServicesProxy : PageHandlers.Handler<PageHandlers.JsonServicesProxyHandler>
	{
		
		#region Public Properties

		/// <summary>
		/// Zwraca względną adresację strony.
		/// </summary>
		public override string RelativeVirtualPath { get { return "~/Pages/JsonServicesProxy.aspx";} }

        /// <summary>
        /// strona będzie tworzona bez tagu html (istniejącego już w html'u starszego routingowego aspx)
        /// </summary>
        public override bool IfCreateHtmlTag { get { return false; } }

		#endregion

		/// <summary>
		/// Tworzy kontrolę generującą proxy.
		/// </summary>
		/// <returns></returns>
		protected override List<Control> CreateControls() {
            // The proxy is made for the assembly that holds RefreshFormService.
            var webServiceProxyControl = new WebServiceProxyControl();
            // Keeping the first two comma-separated parts of the assembly-qualified name leaves
            // "Type, Assembly" and drops version, culture and public key token.
            webServiceProxyControl.Classpath = string.Join(",", typeof(RefreshFormService).AssemblyQualifiedName.Split(',').Take(2));
            // IfCreateHtmlTag is false, so this control is placed straight into the Page and not
            // inside the master form.
            webServiceProxyControl.ShadowMode = true;
            return new List<Control> { webServiceProxyControl };

        }

    }
}
