/*
 * An account extended with personal names, primary and secondary identifiers, an address and three
 * optional dates for password expiry and login attempts. All setters are protected, so values
 * change through the Update methods or SetImportedValues. UpdateAddress always builds a fresh
 * Address. SetImportedValues reuses the existing Address and creates one only when it is missing.
 * Both pass the same six values to Address.Update in the same order.
 */
using System;
using DomainModelEvents;

namespace Vip.DomainModel.Account
{
    /// <summary>
    /// Class provides operation with  account
    /// </summary>
    public class UserAccount : Account
    {

        #region Properties

        public virtual string FirstName
        {
            get; protected set;
        }

        public virtual Address Address
        {
            get; protected set;
        }
        
        public virtual string PrimaryId
        {
            get; protected set;
        }

        public virtual string SecondaryId
        {
            get; protected set;
        }

        public virtual string Surname
        {
            get; protected set;
        }

        public virtual DateTime? PasswordExpirationDate { get; protected set; }

        public virtual DateTime? LastSuccessLoggingDate { get; protected set; }

        public virtual DateTime? LastFailureLoggingDate { get; protected set; }

        /// <summary>
        /// Replaces any existing Address object rather than editing it.
        /// </summary>
        public virtual void UpdateAddress(string a_city, string a_zipCode, string a_street, string a_streetNo, string a_phoneNumber, string a_email) 
        {
            this.Address = new Address();
            this.Address.Update(a_city, a_zipCode, a_street, a_streetNo, a_phoneNumber, a_email);
        }

        /// <summary>
        /// Name belongs to Account, while the other four values are this class's own. Each value is
        /// stored as given, including null.
        /// </summary>
        public virtual void UpdateUserInfo(string a_name, string a_firstName, string a_surname, string a_primaryId, string a_secondaryId) 
        {
            //update account
            this.Name = a_name; 
            //update user account
            this.FirstName = a_firstName;
            this.Surname = a_surname;
            this.PrimaryId = a_primaryId;
            this.SecondaryId = a_secondaryId;
        }

        /// <summary>
        /// This and the next two setters accept null to clear the date.
        /// </summary>
        public virtual void UpdateUserPasswordExpireDate(DateTime? a_passwordExpireDate) { this.PasswordExpirationDate = a_passwordExpireDate; }

        public virtual void UpdateUserSuccessLoggingDate(DateTime? a_successLoggingDate) { this.LastSuccessLoggingDate = a_successLoggingDate; }

        public virtual void UpdateUserFailureLoggingDate(DateTime? a_failureLoggingDate) { this.LastFailureLoggingDate = a_failureLoggingDate; }


        /// <summary>
        /// Sets every field from one imported record, including the inherited Id, IsActive and
        /// IsRemoved. Its argument order differs from UpdateUserInfo and UpdateAddress.
        /// </summary>
        public virtual void SetImportedValues(int a_id, string a_primaryId, string a_secondaryId, string a_firstName, string a_name, string a_surname, string a_email, bool a_isActive, bool a_isRemoved, string a_phoneNumber, string a_street, string a_streetNo, string a_zipCode, string a_city)
        {
            this.Id = a_id;
            this.PrimaryId = a_primaryId;
            this.SecondaryId = a_secondaryId;
            this.FirstName = a_firstName;
            this.Name = a_name;
            this.Surname = a_surname;
            (this.Address ?? (this.Address = new Address())).Update(a_city, a_zipCode, a_street, a_streetNo, a_phoneNumber, a_email);
            this.IsActive = a_isActive;
            this.IsRemoved = a_isRemoved;
        }
        #endregion

    }
}
