/*
 * Command that starts authentication. It rebuilds the public URL of the current request, trusting
 * X-Forwarded-Proto, Host and Port headers when they are present and falling back to Request.Url
 * otherwise. It then passes that URL and the configured first page to a SAML POST request builder,
 * which sends the request through the context.
 */
using System;
using System.Security.Cryptography;
using System.Web;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding.Post;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Certificates;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocols.Authentication;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web
{
	/// <summary>
	/// Implementation of command for authorization request data generation.
	/// </summary>
	public class RequestGenerator : ICommand
	{

		#region Implemented Public Methods

		/// <inheritdoc/>
		public void Execute(HttpContext a_context)
		{
			// A new generator is made on each Execute, so the command keeps no state between
			// requests.
			IProtocolGenerate _generator = new SAMLAuthReqProtocol(new FakeCertificateProvider());

			var fullUrlPath = a_context.Request.Url.PathAndQuery;
			// Each header that is missing or empty falls back on its own, so a proxy may forward
			// only some of them.
			string protocol = a_context.Request.ServerVariables["HTTP_X_FORWARDED_PROTO"];
			if (string.IsNullOrEmpty(protocol))
			{
				protocol = a_context.Request.Url.Scheme;
			}
			string host = a_context.Request.ServerVariables["HTTP_X_FORWARDED_HOST"];
			if (string.IsNullOrEmpty(host))
			{
				host = a_context.Request.Url.Host;
			}
			string port = a_context.Request.ServerVariables["HTTP_X_FORWARDED_PORT"];
			if (string.IsNullOrEmpty(port))
			{
				port = a_context.Request.Url.Port.ToString();
			}
			// The port is left out for http on 80 and https on 443, and also when it is empty. The
			// scheme comparison ignores case.
			var defaultPortHttp = string.IsNullOrEmpty(port) || (string.Equals(protocol, "http", StringComparison.OrdinalIgnoreCase) && port == "80");
			var defaultPortHttps = string.Equals(protocol, "https", StringComparison.OrdinalIgnoreCase) && port == "443";
			string baseRedirectUrl;
			if (defaultPortHttp || defaultPortHttps)
			{
				baseRedirectUrl = protocol + "://" + host + fullUrlPath;
			}
			else
			{
				baseRedirectUrl = protocol + "://" + host + ":" + port + fullUrlPath;
			}

			new SAMLPostRequestBuilder(_generator, IPConfiguration.SoleInstance["firstPage"], baseRedirectUrl)
				.Send(a_context);
		}
		#endregion
	}
}
