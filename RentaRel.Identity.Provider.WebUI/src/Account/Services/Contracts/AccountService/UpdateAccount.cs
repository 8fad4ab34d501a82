/*
 * Holds the update request and response for a user account. The request names the account by its
 * integer Id and carries the personal, address and contact fields, but no password fields. The
 * response returns the account, a success flag and error messages, the same shape as account
 * creation.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Account.ServiceLayer;

namespace Account.Services.Contracts.AccountService
{
    [DataContract]
    public class UpdateAccountRequest
    {
        /// <summary>
        /// Id is a non-nullable int, so a request that leaves it out deserializes with 0.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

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

    [DataContract]
    public class UpdateAccountResponse
    {
        [DataMember]
        public UserAccountDT Account { get; set; }

        [DataMember]
        public bool Success { get; set; }

        /// <summary>
        /// Only this class can replace the list; callers add messages to it instead of assigning a
        /// new one.
        /// </summary>
        [DataMember]
        public List<string> ErrorMessages { get; private set; } = new List<string>();

        /// <summary>
        /// Recreates the list during deserialization, because the serializer skips the property
        /// initializer and the list would otherwise be null.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            ErrorMessages = new List<string>();
        }
    }
}
