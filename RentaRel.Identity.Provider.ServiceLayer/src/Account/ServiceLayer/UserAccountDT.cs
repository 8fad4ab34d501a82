/*
 * Flattens a user account into serializable properties: its names, ids, status, address fields,
 * login dates and password expiration. Under DataContract, only members marked DataMember are
 * serialized. The second constructor runs the first one and then lets a password credential
 * override the expiration date.
 */
using System;
using System.Runtime.Serialization;
using Vip.DomainModel.Account;

namespace Account.ServiceLayer
{
    /// <summary>
    /// DataTransfer representing account type UserAccount. DataTransfers have intentionally set-only properties, 
    /// because during passing them to services transfer architecture serializes whole object state and sends it to 
    /// client. This can (note: will) cause a lot a problems, when we are passing a lot of records with
    /// a great amount of independent object history. DataTransfers are solution here.
    /// </summary>
    [DataContract]
    public class UserAccountDT
    {
        public UserAccountDT(UserAccount a_userAccount)
        {
            Id = a_userAccount.Id;
            Name = a_userAccount.Name;
            Surname = a_userAccount.Surname;
            FirstName = a_userAccount.FirstName;
            PrimaryId = a_userAccount.PrimaryId;
            SecondaryId = a_userAccount.SecondaryId;
            IsActive = a_userAccount.IsActive;
            IsRemoved = a_userAccount.IsRemoved;
            SynchronizationId = a_userAccount.SynchronizationId;
            if (a_userAccount != null)
            {
                if (a_userAccount.PasswordExpirationDate != null)
                {
                    PasswordExpirationDate = a_userAccount.PasswordExpirationDate;
                }
            }
            // Address is shared between UserAccount and SystemAccount
            // we have to get values directly from address property
            if (a_userAccount.Address != null)
            {
                City = a_userAccount.Address.City;
                ZipCode = a_userAccount.Address.ZipCode;
                Street = a_userAccount.Address.Street;
                StreetNo = a_userAccount.Address.StreetNo;
                PhoneNumber = a_userAccount.Address.PhoneNumber;
                Email = a_userAccount.Address.Email;

                // These login dates are copied only inside the address branch, so an account
                // without an address also gets null login dates.
                LastFailureLoggingDate = a_userAccount.LastFailureLoggingDate;
                LastSuccessLoggingDate = a_userAccount.LastSuccessLoggingDate;
            }
        }

        /// <summary>
        /// Chains to the single-argument constructor first, so every field is set before the
        /// expiration date is replaced.
        /// </summary>
        public UserAccountDT(UserAccount a_userAccount, PasswordCredentialsDT a_passwordCredentials)
            : this(a_userAccount)
        {
            // Null credentials leave the expiration date that was copied from the account.
            if (a_passwordCredentials != null)
            {
                var expirationDate = a_passwordCredentials.ExpirationDate;
                // The non-nullable credential date replaces the account's value, even if that
                // value was null.
                PasswordExpirationDate = a_passwordCredentials.ExpirationDate;
            }
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String FirstName { get; set; }

        [DataMember]
        public String Surname { get; set; }

        [DataMember]
        public String PrimaryId { get; set; }

        [DataMember]
        public String SecondaryId { get; set; }

        [DataMember]
        public String City { get; set; }

        [DataMember]
        public String ZipCode { get; set; }

        [DataMember]
        public String Street { get; set; }

        [DataMember]
        public String StreetNo { get; set; }

        [DataMember]
        public String Email { get; set; }

        [DataMember]
        public String PhoneNumber { get; set; }

        [DataMember]
        public Boolean IsActive { get; set; }

        [DataMember]
        public Boolean IsRemoved { get; set; }

        [DataMember]
        public String SynchronizationId { get; set; }

        [DataMember]
        public DateTime? LastSuccessLoggingDate { get; set; }

        [DataMember]
        public DateTime? LastFailureLoggingDate { get; set; }

        [DataMember]
        public DateTime? PasswordExpirationDate { get; set; }
    }
}
