/*
 * Contract that turns received response token content into a SecurityToken through GetClaims.
 */
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol
{
    public interface IResponseParser
    {
        SecurityToken GetClaims(string a_responseTokenContent);
    }
}
