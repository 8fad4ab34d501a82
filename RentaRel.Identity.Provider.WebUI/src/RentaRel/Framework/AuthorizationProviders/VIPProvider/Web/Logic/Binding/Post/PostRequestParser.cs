using System;
using System.Linq;
using System.Security;
using System.Web;
using Application.ServiceLayer;
using RentaRel.Framework.Data;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Config;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider.CertificateHandlers;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Protocol.Authentication;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding.Post;

/// <summary>
/// Reads a posted SAMLRequest: its signature must match the application's request certificate.
/// The application is the certForAppSettings entry with the longest start URL the address begins with; its id is
/// that of the registered application of the same name.
/// </summary>
public class PostRequestParser
{
	private readonly Tokens.RequestSimpleToken m_token;

	public PostRequestParser(string a_request)
	{
		m_token = new SAMLAuthReqProtocolParser(ObjectBuilder.GetInstance<ICertificateProvider>(), a_request).RequestSimpleToken;
		if (!m_token.IsAuthenticated)
			throw new SecurityException("SAMLRequest signature is not valid");
	}

	/// <summary>The relay state, encoded for the log-on page's query string.</summary>
	public string RelayState => HttpUtility.UrlEncode(m_token.RelayState);

	public string StsInitData()
	{
		return string.Format("AppId={0}&AppUrl={1}", GetApplicationId(m_token.IssuedBy.ToString()), HttpUtility.UrlEncode(m_token.IssuedBy.ToString()));
	}

	public static string GetApplicationId(string a_appUrl)
	{
		var app = CertificatesForApplicationManager.CertForAppSettings.Where(a_x => a_appUrl.StartsWith(a_x.AppStartUri.ToString(), StringComparison.Ordinal))
			.OrderByDescending(a_x => a_x.AppStartUri.ToString().Length).FirstOrDefault();
		if (app == null)
			throw new SecurityException("Unknown application: " + a_appUrl);
		using (SimpleDataContextManager.CreateScoped())
			return ObjectBuilder.GetInstance<IApplicationServices>().GetByName(app.AppName).Id.ToString();
	}

	public static string GetApplicationChangeProfileThemeName(string a_appUrl)
	{
		return ProvidersForApp.SoleInstance.GetTheme(GetApplicationId(a_appUrl));
	}
}
