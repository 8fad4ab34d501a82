/*
 * Copies a system account's identity, status and contact person into flat, serializable
 * properties. Under DataContract, only the members marked DataMember are serialized.
 */
using System;
using System.Runtime.Serialization;
using Vip.DomainModel.Account;

namespace Account.ServiceLayer
{
    /// <summary>
    /// DataTransfer representing account type SystemAccount. DataTransfers have intentionally set-only properties, 
    /// because during passing them to services transfer architecture serializes whole object state and sends it to 
    /// client. This can (note: will) cause a lot a problems, when we are passing a lot of records with
    /// a great amount of independent object history. DataTransfers are solution here.
    /// </summary>
    [DataContract]
    public class SystemAccountDT
    {
        public SystemAccountDT(SystemAccount a_systemAccount)
        {
            Id = a_systemAccount.Id;
            Name = a_systemAccount.Name;
            SystemName = a_systemAccount.SystemName;
            IsActive = a_systemAccount.IsActive;
            IsRemoved = a_systemAccount.IsRemoved;
            // Without a contact person, all five contact fields stay null, including
            // ContactFullName.
            if (a_systemAccount.ContactPerson != null)
            {
                ContactFirstName = a_systemAccount.ContactPerson.FirstName;
                ContactSurname = a_systemAccount.ContactPerson.Surname;
                // The full name is joined even when one part is missing; first name Ann with a
                // null surname gives "Ann " with a trailing space.
                ContactFullName = ContactFirstName + " " + ContactSurname;
                ContactEmail = a_systemAccount.ContactPerson.Email;
                ContactPhoneNumber = a_systemAccount.ContactPerson.PhoneNumber;
            }
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String SystemName { get; set; }

        [DataMember]
        public String ContactFirstName { get; set; }

        [DataMember]
        public String ContactSurname { get; set; }

        [DataMember]
        public String ContactFullName { get; set; }

        [DataMember]
        public String ContactEmail { get; set; }

        [DataMember]
        public String ContactPhoneNumber { get; set; }

        [DataMember]
        public Boolean IsActive { get; set; }

        [DataMember]
        public Boolean IsRemoved { get; set; }
    }
}
