/*
 * Carries the fields needed to create a user account: login name, initial password with an
 * optional expiry, personal ids, address, phone and email. Every property is a plain DataMember
 * with no IsRequired, so members missing from an incoming message stay null.
 * PasswordExpirationDate is nullable, so leaving it out is valid.
 */
using System;
using System.Runtime.Serialization;
using Account.ServiceLayer;

namespace Account.Services.Contracts.AccountService
{
    [DataContract]
    public class CreateAccountRequest
    {
        [DataMember]
        public string Name{get;set;}

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public DateTime? PasswordExpirationDate { get; set; }

        [DataMember]
        public string Surname { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string PrimaryId { get; set; }

        [DataMember]
        public string SecondaryId { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string ZipCode { get; set; }

        [DataMember]
        public string Street { get; set; }

        [DataMember]
        public string StreetNumber { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public string Email { get; set; }
    }
}
