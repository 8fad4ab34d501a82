/*
 * Renders a plain maintenance notice page. The head gets a localized title and a block of CSS
 * rules. The body's whole content is replaced by HTML that combines localized labels with the
 * maintenance text, application name and version read from AppProperties. Both hooks run from
 * Handler's OnPreInit because this page keeps the default IfCreateHtmlTag value of true.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;

using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web;

namespace RentaRel.BusinessPlatform.Web.Controls.Pages
{
	/// <summary>
	/// Strona systemowa informująca o możliwości odbudowy lub konieczności odbudowy mapowań.
	/// </summary>
    public class MaintenanceInfo : PageHandlers.Handler<PageHandlers.MaintenanceInfoHandler>
	{
		#region Public Properties

		/// <summary>
		/// Zwraca względną adresację strony.
		/// </summary>
		public override string RelativeVirtualPath { get { return "~/Pages/MaintenanceInfo.aspx";} }

		#endregion

		#region Protected Methods

		/// <summary>
		/// Metoda zawierająca customizację obszaru head strony.
		/// </summary>
		/// <param name="ctlHead">Kontrolka stanowiąca reprezentację znacznika head (obiekt HtmlHead).</param>
		protected override void CustomizeHead(HtmlHead ctlHead)
		{
			// The same localized "system down" text is used again as the H1 heading that
			// CustomizeBody writes.
			ctlHead.Title = Web.Resources.Lang.Web.SystemNieczynny;

			// The CSS rules are assigned as the value of the head element's style attribute, which
			// replaces any style value set earlier.
			ctlHead.Attributes["style"] =@"
            body {font-family:'Verdana';font-weight:normal;font-size: .7em;color:black;}
            p {font-family:'Verdana';font-weight:normal;color:black;margin-top: -5px}
            b {font-family:'Verdana';font-weight:bold;color:black;margin-top: -5px}
            H1 { font-family:'Verdana';font-weight:normal;font-size:18pt;color:red }
            H2 { font-family:'Verdana';font-weight:normal;font-size:14pt;color:maroon }
            pre {font-family:'Lucida Console';font-size: .9em}
            .marker {font-weight: bold; color: black;text-decoration: none;}
            .version {color: gray;}
            .error {margin-bottom: 10px;}
            .expandable { text-decoration:underline; font-weight:bold; color:navy; cursor:hand; }
         ";
            // The base hook runs after the title and styles are set.
            base.CustomizeHead(ctlHead);
        }

        /// <summary>
        /// Metoda odpowiedzialna za customizację obszaru body strony.
        /// </summary>
        /// <param name="ctlBody">Kontrolka stanowiąca reprezentację znacznika body (obiekt HtmlGenericControl).</param>
		protected override void CustomizeBody(HtmlGenericControl ctlBody)
		{
			// These legacy body attributes are all set to zero to remove the page margins in
			// browsers that read them.
			ctlBody.Attributes["leftmargin"] = "0";
			ctlBody.Attributes["topmargin"] = "0";
			ctlBody.Attributes["marginwidth"] = "0";
			ctlBody.Attributes["marginheight"] = "0";

            // Setting InnerHtml replaces everything already inside the body. The placeholders come
            // in label/value pairs: {2}/{3} hold the description and maintenance text, {4}/{5} the
            // explanation, {6}/{7} the solution, then {8} is the system-info label followed by the
            // app name {9}, a semicolon, the version label {10} and the version {11}.
            ctlBody.InnerHtml = string.Format(@"<span><H1>{0}<hr width='100%' size='1' color='silver'></H1>
            <h2><i>{1}</i></h2></span>
            <font face='Arial, Helvetica, Geneva, SunSans-Regular, sans-serif'>
            <b>{2}</b>{3}<br>
            <b>{4}</b>{5}<br><br>
            <b>{6}</b>{7}
            <br><br>
            <hr width='100%' size='1' color='silver' >
            <b>{8}</b>{9};{10}{11}
            </font>",
            Lang.Web.SystemNieczynny,
            Lang.Web.NiestetyWTejChwili,
            Lang.Web.Opis, AppProperties.Instance.MaintenanceText,
            Lang.Web.Wyjasnienie, Lang.Web.PraceKonserwacyjne,
            Lang.Web.Rozwiazanie, Lang.Web.SprobujZalogowacSiePonownie,
            Lang.Web.InformacjeOSystemie, AppProperties.Instance.AppName,
            Lang.Web.Wersja, AppProperties.Instance.AppVersion);

            // The base hook is called last, after the body content has been built.
            base.CustomizeBody(ctlBody);
		}

		#endregion

	}
}
