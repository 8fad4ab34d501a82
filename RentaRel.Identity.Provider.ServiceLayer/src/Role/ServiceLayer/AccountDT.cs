/*
 * Copies an account into a serializable transfer object, filling the name fields differently for
 * system accounts and user accounts.
 */
using System.Runtime.Serialization;
using Vip.DomainModel.Account;

namespace Role.ServiceLayer
{
    [DataContract]
    public class AccountDT 
    {
        /// <summary>
        /// A null account leaves every property at its default, with Id 0 and the strings null. A
        /// system account puts its SystemName in FirstName and nulls the user-only fields. A user
        /// account copies its own name and id fields. If one account matched both type checks, the
        /// user block would run second and its values would win.
        /// </summary>
        public AccountDT(Vip.DomainModel.Account.Account a_account)
        {
            if (a_account == null)
            {
                return;
            }

            this.Id = a_account.Id;
            this.Name = a_account.Name;
            this.SynchronizationId = a_account.SynchronizationId;
            if (a_account is SystemAccount)
            {
                this.FirstName = ((SystemAccount)a_account).SystemName;
                this.Surname = null;
                this.PrimaryId = null;
                this.SecondaryId= null;
            }
            if (a_account is UserAccount)
            {

                this.FirstName = ((UserAccount) a_account).FirstName;
                this.PrimaryId = ((UserAccount) a_account).PrimaryId;
                this.SecondaryId = ((UserAccount) a_account).SecondaryId;
                this.Surname = ((UserAccount) a_account).Surname;
            }
    }

        [DataMember]
        public int Id { get; protected set; }

        [DataMember]
        public string FirstName { get; protected set; }

        [DataMember]
        public string Surname { get; protected set; }

        [DataMember]
        public string Name { get; protected set; }

        [DataMember]
        public string PrimaryId { get; protected set; }

        [DataMember]
        public string SecondaryId { get; protected set; }

        [DataMember]
        public string SynchronizationId { get; set; }
    }
}
