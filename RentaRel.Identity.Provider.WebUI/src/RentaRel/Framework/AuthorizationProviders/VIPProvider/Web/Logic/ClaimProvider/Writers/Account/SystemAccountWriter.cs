/*
 * Turns a system account into one AccountInfo claim whose values are name|value strings, one for
 * each account field, in a fixed order; a null account gives an empty list.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Account
{
    using System.Collections.Generic;
    using System.Linq;
    using STS;
    using VIPClaimProvider.AccountServiceReference;

    public class SystemAccountWriter : IAccountWriter<SystemAccountDT>
    {
        public IEnumerable<AttributeClaim> GetClaims(SystemAccountDT a_account)
        {
            var claims = new List<AttributeClaim>();
            if (a_account != null)
            {
                var lstValues = new List<string>();

                // String concatenation turns a null field into an empty value, so a missing
                // contact email becomes ContactEmail|, while an Id of 7 becomes Id|7.
                lstValues.Add("Id" + "|" + a_account.Id);
                lstValues.Add("Name" + "|" + a_account.Name);
                lstValues.Add("SystemName" + "|" + a_account.SystemName);
                lstValues.Add("ContactFirstName" + "|" + a_account.ContactFirstName);
                lstValues.Add("ContactSurname" + "|" + a_account.ContactSurname);
                lstValues.Add("ContactFullName" + "|" + a_account.ContactFullName);
                lstValues.Add("ContactEmail" + "|" + a_account.ContactEmail);
                lstValues.Add("ContactPhoneNumber" + "|" + a_account.ContactPhoneNumber);

                var claim = new AttributeClaim("AccountInfo", lstValues.AsEnumerable());
                claims.Add(claim);
            }
            return claims;
        }
    }
}
