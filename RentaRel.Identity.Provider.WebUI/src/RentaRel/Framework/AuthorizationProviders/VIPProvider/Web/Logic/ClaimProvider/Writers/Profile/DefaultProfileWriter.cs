/*
 * Emits a CurrentProfile claim that carries the selected profile id, for example Id|5 for profile
 * 5. When no profile id is given, the result is an empty list rather than a claim with no values.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Profile
{
    using System.Collections.Generic;
    using System.Linq;
    using STS;

    public class DefaultProfileWriter : IProfileWriter
    {
        public IEnumerable<AttributeClaim> GetClaims(int? a_nProfileId)
        {
            var claims = new List<AttributeClaim>();
            var lstValues = new List<string>();
            if (a_nProfileId.HasValue)
            {
                lstValues.Add("Id" + "|" + a_nProfileId.Value);
                var claim = new AttributeClaim("CurrentProfile", lstValues.AsEnumerable());
                claims.Add(claim);
            }
            return claims;
        }
    }
}
