/*
 * Builds the signed SAML response for one user. The constructor fixes the application, user id,
 * optional profile and certificate provider. GetResponseToken gathers the attributes from all
 * configured claim providers through TokenService, signs the token with the application's response
 * certificate, and wraps it in a ResponseSecurityToken. That wrapper is addressed to the request's
 * issuer and carries the request's RelayState.
 */
using System.IdentityModel.Tokens;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Protocol;

public class SAMLResponseGenerator : IProtocolGenerate
{
	private int m_nAppId;
	private string m_strUserId;
	private int? m_nProfileId;

	ICertificateProvider certificateProvider { get; set; }

	public SAMLResponseGenerator(int a_nAppId, string a_strUserId, int? a_nProfileId,
		ICertificateProvider a_CertificateProvider)
	{
		m_nAppId = a_nAppId;
		m_strUserId = a_strUserId;
		m_nProfileId = a_nProfileId;
		certificateProvider = a_CertificateProvider;
	}


	public ResponseSecurityToken GetResponseToken(IRequestToken a_RequestToken)
	{
		var atrs = TokenService.GetSamlAttributes(m_nAppId, m_strUserId, m_nProfileId);
		// The conditions do not depend on the issuer passed in; see TokenService.
		SamlConditions cond = TokenService.GetSamlConditionsForApplication(a_RequestToken.IssuedBy);
		// The user id becomes the subject name, and the certificate is chosen by the request's
		// issuer.
		SecurityToken tok = SamlTokenCreator.CreateSamlToken(TokenService.Name, m_strUserId,
			certificateProvider.GetCertifiacteForResponseByApplication(a_RequestToken.IssuedBy),
			cond,
			atrs);

		// This overload sets the key size to 0.
		var ret = new ResponseSecurityToken("http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.1#SAMLV2.0",
			a_RequestToken.IssuedBy,
			a_RequestToken.RelayState,
			tok);

		return ret;
	}
}
