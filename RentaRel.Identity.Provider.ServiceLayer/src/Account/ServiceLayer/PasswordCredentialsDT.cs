/*
 * Carries a password credential's id, expiration date and two limits out of the service layer,
 * copied once from the domain object, so callers never receive the password itself.
 */
using System;
using Vip.DomainModel.Account;

namespace Account.ServiceLayer
{
    public class PasswordCredentialsDT
    {
        public PasswordCredentialsDT(PasswordAuthentication a_passwordAuthentication)
        {
            ExpirationDate = a_passwordAuthentication.ExpirationDate;
            Id = a_passwordAuthentication.Id;
            LoginsAfterExpirationLimit = a_passwordAuthentication.LoginsAfterExpirationLimit;
            MistakesLimit = a_passwordAuthentication.MistakesLimit;
        }

        public DateTime ExpirationDate { get; set; }
        public int Id { get; set; }
        public int LoginsAfterExpirationLimit { get; set; }
        public int MistakesLimit { get; set; }
    }
}
