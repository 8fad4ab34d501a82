/*
 * A web control with two roles on a page. In OnInit it reads a MethodCall value, from the query
 * string for GET and from the form otherwise, and parses it as a JsonWsRequest. If the request
 * names the service built from Classpath, it invokes the method, writes a JsonWsResponse and ends
 * the response, so the page does not go on to render. In Render, unless ShadowMode is set, it asks
 * the same handler for the service's client description and registers a script that passes it to
 * the page. The handler is created once and cached.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
	/// <summary>
	/// Kontrolka webserwisowa
	/// </summary>
	public class WebServiceProxyControl : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// Filled lazily by GetWebServiceHandler and shared by the call path and the render path.
		/// </summary>
		private JsonWsHandler _serviceHandler;
		/// <summary>
		/// Namespace + nazwa klasy klienta do wystawienia jako webservice
		/// </summary>
		public string Classpath { get; set; }
		/// <summary>
		/// Powinno wskazywać na URL do handlera wywołań
		/// </summary>
		public Uri HandlingUri { get; set; }
		/// <summary>
		/// Odpowiada za tryb pracy kontrolki, domyślnie false
		/// </summary>
		public bool ShadowMode { get; set; }
		/// <summary>
		/// Określa, czy wywołanie ma nastąpić bez sprawdzenia uprawnień
		/// </summary>
		public bool UnsafeCalls { get; set; }

		/// <summary>
		/// Określa czy wymusić przekazany URL (HandlingUri), będzie używany nawet gdy jest inna niż aktualnie wywoływana
		/// </summary>
		public bool ForceUserUrl { get; set; }

		protected override void OnInit(EventArgs e)
		{
			bool isGet = string.Compare(HttpContext.Current.Request.RequestType, "GET", StringComparison.OrdinalIgnoreCase) == 0;
			string strCallDescriptor = isGet ? HttpContext.Current.Request.QueryString["MethodCall"] : HttpContext.Current.Request.Form["MethodCall"];
			if (isGet)
			{
				// Only GET values are HTML-decoded; form values are used as received.
				strCallDescriptor = HttpUtility.HtmlDecode(strCallDescriptor);
			}

			// CallSafe catches exceptions from the invoked method and returns them in the
			// response, while CallUnsafe lets them propagate out of OnInit.
			if (!this.UnsafeCalls)
			{
				this.CallSafe(strCallDescriptor);
			}
			else
			{
				this.CallUnsafe(strCallDescriptor);
			}
			base.OnInit(e);
		}


		/// <summary>
		/// Przerabia przekazane jako JSON dane na wywołania i zwraca odpowiedzi do klienta.
		/// </summary>
		/// <param name="a_jsonCall">dane z requestu POST/GET jako JSON</param>
		private void CallSafe(string a_jsonCall)
		{
			// A missing or empty MethodCall leaves the page to process normally.
			if (!string.IsNullOrEmpty(a_jsonCall))
			{
				JsonWsRequest oRequest;
				JsonWsResponse oResponse = new JsonWsResponse();
				JsonWsHandler oServerInstance = GetWebServiceHandler();
				// pobierz dane z requestu
				oRequest = JsonWsRequest.FromJson(a_jsonCall);
				// sprawdź, czy przypisane do webkontrolki pole Classpath wskazuje na wywoływany serwis
				if (oRequest.Service == oServerInstance.JsonNamespace + "." + oServerInstance.JsonName)
				{
					// Reached only when Service equals the handler's JsonNamespace, a dot and its
					// JsonName; for example "A.B" and "Svc" require "A.B.Svc". A mismatch writes
					// nothing and the page continues.
					oResponse.RequestId = oRequest.RequestId;
					oResponse.Service = oRequest.Service;
					try
					{
						oResponse.Result = oServerInstance.InvokeMethod(oRequest.Method, oRequest.Parameters);
					}
					catch (Exception oException)
					{
						// The inner exception of the caught exception is what gets wrapped,
						// together with the request. Result stays null in this case.
						oResponse.Exception = new JsonWsException(oException.InnerException, oRequest);
					}
					HttpContext.Current.Response.Write(oResponse.JsonString);
					// Ending the response stops the page so only the JSON reaches the client.
					HttpContext.Current.Response.End();
				}
			}
		}

		private void CallUnsafe(string a_jsonCall)
		{
			if (!string.IsNullOrEmpty(a_jsonCall))
			{
				JsonWsRequest oRequest;
				JsonWsResponse oResponse = new JsonWsResponse();
				JsonWsHandler oServerInstance = GetWebServiceHandler();
				oRequest = JsonWsRequest.FromJson(a_jsonCall);
				if (oRequest.Service == string.Format("{0}.{1}", oServerInstance.JsonNamespace, oServerInstance.JsonName))
				{
					oResponse.RequestId = oRequest.RequestId;
					oResponse.Service = oRequest.Service;
					// No catch here, so an exception from the invoked method leaves OnInit before
					// anything is written.
					oResponse.Result = oServerInstance.InvokeMethod(oRequest.Method, oRequest.Parameters);
					HttpContext.Current.Response.Write(oResponse.JsonString);
					HttpContext.Current.Response.End();
				}
			}
		}

		#region Site render logic

		/// <summary>
		/// Renderuje kod Javascript webserwisu
		/// </summary>
		/// <param name="writer"></param>
		protected override void Render(HtmlTextWriter writer)
		{
			if (!ShadowMode)
			{
				// The current request URL is used when HandlingUri is unset or equals the current
				// URL path.
				bool useDefaultHandler = HandlingUri == null || HandlingUri == new Uri(Web2Utility.GetUrlPath(HttpContext.Current.Request).ToString()) ? true : false;
				string handlingUriString = useDefaultHandler ? HttpContext.Current.Request.Url.ToString() : HandlingUri.ToString();
				// ForceUserUrl always takes HandlingUri and still reports the default handler, so
				// HandlingUri must be set when this flag is on.
				if (this.ForceUserUrl)
				{
					handlingUriString = this.HandlingUri.ToString();
					useDefaultHandler = true;
				}

				JsonServiceData oWebServiceData = GetWebServiceHandler().GenerateControlJavascript(this.ClientID, handlingUriString, useDefaultHandler);
				// Builds a QUAVAZO.RegisterJsonService call whose sixth argument is always an
				// empty string. Methods is inserted unquoted as the last argument.
				JsArgumentsHelper.AddSimpleJs(this.Parent.Page, string.Format("QUAVAZO.RegisterJsonService('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', {7});",
					oWebServiceData.Namespace,
					oWebServiceData.Name,
					oWebServiceData.ClassName,
					oWebServiceData.DefaultExceptionHandler,
					oWebServiceData.ControlId,
					string.Empty,
					oWebServiceData.ViewState ? "true" : "false",
					oWebServiceData.Methods
				));
			}
		}
		#endregion

		public JsonWsHandler GetWebServiceHandler()
		{
			// Built from Classpath on first use; a later change to Classpath does not rebuild the
			// cached handler.
			if (_serviceHandler == null)
			{
				_serviceHandler = new JsonWsHandler(this.Classpath);
			}
			return _serviceHandler;
		}
	}
}
