/*
 * Turns a user account into one AccountInfo claim that holds thirteen name|value strings in a
 * fixed order, from Id through PasswordExpirationDate; the account must not be null.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Account
{
    using System.Collections.Generic;
    using System.Linq;
    using STS;
    using VIPClaimProvider.AccountServiceReference;

    public class UserAccountWriter : IAccountWriter<UserAccountDT>
    {
        public IEnumerable<AttributeClaim> GetClaims(UserAccountDT a_account)
        {
            var claims = new List<AttributeClaim>();
            var lstValues = new List<string>();

            lstValues.Add("Id" + "|" + a_account.Id);
            lstValues.Add("Name" + "|" + a_account.Name);
            lstValues.Add("Surname" + "|" + a_account.Surname);
            lstValues.Add("FirstName" + "|" + a_account.FirstName);
            lstValues.Add("City" + "|" + a_account.City);
            lstValues.Add("Street" + "|" + a_account.Street);
            lstValues.Add("StreetNo" + "|" + a_account.StreetNo);
            lstValues.Add("ZipCode" + "|" + a_account.ZipCode);
            lstValues.Add("PrimaryId" + "|" + a_account.PrimaryId);
            lstValues.Add("SecondaryId" + "|" + a_account.SecondaryId);
            // A date without a value gives an empty entry such as LastSuccessLoggingDate|; a date
            // that is set is written using its ToString.
            lstValues.Add("LastSuccessLoggingDate" + "|" + (a_account.LastSuccessLoggingDate.HasValue ? a_account.LastSuccessLoggingDate.ToString() : null));
            lstValues.Add("LastFailureLoggingDate" + "|" + (a_account.LastFailureLoggingDate.HasValue ? a_account.LastFailureLoggingDate.ToString() : null));
            lstValues.Add("PasswordExpirationDate" + "|" + (a_account.PasswordExpirationDate.HasValue ? a_account.PasswordExpirationDate.ToString() : null));

            // All fields go into a single claim, so they arrive as one multi-valued AccountInfo
            // attribute.
            var claim = new AttributeClaim("AccountInfo", lstValues.AsEnumerable());
            claims.Add(claim);
            return claims;
        }
    }
}
