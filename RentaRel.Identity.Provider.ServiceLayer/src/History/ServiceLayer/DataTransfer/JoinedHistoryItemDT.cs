/*
 * Serializable snapshot of a joined history entry. The constructor copies every field from
 * JoinedHistoryItem. Protected setters keep the values fixed for outside callers once built.
 */
using System;
using System.Runtime.Serialization;
using History.DomainModel;


namespace History.ServiceLayer.DataTransfer {
    [DataContract]
    public class JoinedHistoryItemDT {
        [DataMember]
        public int Id { get; protected set; }

        [DataMember]
        public int Creator { get; protected set; }

        [DataMember]
        public DateTime Created { get; protected set; }

        [DataMember]
        public String Changes { get; protected set; }

        [DataMember]
        public int ObjectId { get; protected set; }

        [DataMember]
        public String ObjectType { get; protected set; }

        [DataMember]
        public int AccountID { get; protected set; }

        [DataMember]
        public String AccountLogin { get; protected set; }

        /// <summary>
        /// A null template does not throw. It yields an item with default values: zeros, null
        /// strings and DateTime.MinValue.
        /// </summary>
        public JoinedHistoryItemDT (JoinedHistoryItem a_template) {
            if (a_template != null) {
                Id = a_template.Id;
                Creator = a_template.Creator;
                Created = a_template.Created;
                Changes = a_template.Changes;
                ObjectId = a_template.ObjectId;
                ObjectType = a_template.ObjectType;
                AccountID = a_template.AccountID;
                AccountLogin = a_template.AccountLogin;
            }
        }
    }
}
