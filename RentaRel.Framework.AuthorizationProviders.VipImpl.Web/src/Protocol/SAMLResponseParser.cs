/*
 * Turns a response token string into a SecurityToken only after its signature checks out against
 * the certificate at the configured ResponseCertificatePath. A failed check throws
 * SecurityTokenValidationException and no token is created.
 */
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol
{
    public class SAMLResponseParser : IResponseParser
    {
        public SecurityToken GetClaims(string a_responseTokenContent)
        {
            if (!TokenValidator.ValidateToken(a_responseTokenContent, IPConfiguration.SoleInstance["ResponseCertificatePath"]))
                throw new System.IdentityModel.Tokens.SecurityTokenValidationException("Token signature is incorrect");

            return SecurityToken.CreateRequestedSecurityToken(a_responseTokenContent);
        }
    }
}
