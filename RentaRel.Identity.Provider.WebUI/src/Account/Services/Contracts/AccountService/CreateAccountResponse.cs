/*
 * Returns the outcome of creating an account: the account, a success flag and a list of error
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Account.ServiceLayer;

namespace Account.Services.Contracts.AccountService
{
    [DataContract]
    public class CreateAccountResponse
    {
        [DataMember]
        public UserAccountDT Account { get; set; }

        [DataMember]
        public Boolean Success { get; set; }

        [DataMember]
        public List<string> ErrorMessages { get; private set; } = new List<string>();

        /// <summary>
        /// DataContractSerializer runs neither constructors nor property initializers, so this hook
        /// recreates the list; without it ErrorMessages would be null when the message omits it.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            ErrorMessages = new List<string>();
        }
    }
}
