/*
 * Returns the claims of the current WCF caller's authorization context as plain name/value pairs,
 * together with that context's expiration time.
 */
using System.Collections.ObjectModel;
using System.IdentityModel.Claims;
using System.ServiceModel;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Services
{
    public class TokenParserService : ITokenParser
    {
        public Structures.GetSystemTokenResponse GetSystemToken(Structures.GetSystemTokenRequest a_request)
        {
            Structures.GetSystemTokenResponse response = new Structures.GetSystemTokenResponse();

            var systemToken = new Structures.SystemTokenDC(GetClaims(OperationContext.Current.ServiceSecurityContext.AuthorizationContext.ClaimSets),
                                                           OperationContext.Current.ServiceSecurityContext.AuthorizationContext.ExpirationTime);

            response.SystemToken = systemToken;

            return response;
        }
        
        /// <summary>
        /// All claim sets are flattened, in order, into one list. Each claim keeps its ClaimType
        /// and the ToString text of its Resource, so a non-string resource appears as that object's
        /// string form.
        /// </summary>
        private static Collection<Structures.ClaimDC> GetClaims(ReadOnlyCollection<ClaimSet> a_col)
        {
            var claims = new Collection<Structures.ClaimDC>();

            foreach (ClaimSet c in a_col)
            {
                foreach (Claim cl in c)
                    claims.Add(new Structures.ClaimDC(cl.ClaimType, cl.Resource.ToString()));
            }

            return claims;
        }
    }
}
