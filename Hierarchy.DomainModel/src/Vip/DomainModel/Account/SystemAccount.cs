/*
 * An account extended with a system name and a contact person. Setters are protected, so values
 * change only through the methods here. SetImportedValues fills an account from imported data in
 * one call. It sets the inherited Id, IsActive and IsRemoved, then delegates to
 * UpdateContactPerson and UpdateSystemInfo.
 */
using DomainModelEvents;

namespace Vip.DomainModel.Account
{
    /// <summary>
    /// Class provides operation with System account
    /// </summary>
    public class SystemAccount : Account
    {

          #region Properties

        public virtual string SystemName
        {
            get;protected set;
        }

        public virtual ContactPerson ContactPerson
        {
            get;protected set;
        }

        /// <summary>
        /// Sets the Name inherited from Account and this class's SystemName together.
        /// </summary>
        public virtual void UpdateSystemInfo(string a_name, string a_systemName)
        {
            // update account
            this.Name = a_name;  
            // update system account own
            this.SystemName = a_systemName;
        }

        /// <summary>
        /// Builds a new ContactPerson on every call, so an earlier contact object is replaced
        /// rather than edited.
        /// </summary>
        public virtual void UpdateContactPerson(string a_fistName, string a_surname, string a_email, string a_phoneNumber)
        {
                this.ContactPerson = new ContactPerson();
                this.ContactPerson.Update(a_fistName,a_surname,a_email,a_phoneNumber);
        }

        public virtual void SetImportedValues(int a_id, string a_name, string a_systemName, bool a_isActive,bool a_isRemoved, string a_contactFirstName, string a_contactFullName, string a_contactSurname, string a_contactPhoneNumber, string a_contactFirstName1)
        {
            this.Id = a_id;
            this.IsActive = a_isActive;
            this.IsRemoved = a_isRemoved;
            this.UpdateContactPerson(a_contactFirstName, a_contactSurname, a_contactFirstName1, a_contactPhoneNumber);
            this.UpdateSystemInfo(a_name, a_systemName);
        }
       #endregion
    }
}
