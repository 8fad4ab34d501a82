/*
 * Copies an account's id into a flat object, plus its first name, surname and both ids only when
 * it is a UserAccount; other account kinds leave those four strings null.
 */
namespace ProfileToHierarchy.ServiceLayer.DataTransfer
{
    using Vip.DomainModel.Account;

    public class AccountDT
    {
        public AccountDT(Vip.DomainModel.Account.Account a_account)
        {
            // A null account throws on this line, which is why ProfileDT and GetAccountById check
            // for null first.
            Id = a_account.Id;
            
            if (a_account is UserAccount)
            {
                var userAccount = a_account as UserAccount;

                FirstName = userAccount.FirstName;
                Surname = userAccount.Surname;
                PrimaryId = userAccount.PrimaryId;
                SecondaryId = userAccount.SecondaryId;
            }
        }

        public int Id { get; protected set; }
        public string FirstName { get; protected set; }
        public string Surname { get; protected set; }
        public string PrimaryId { get; protected set; }
        public string SecondaryId { get; protected set; }
    }
}
