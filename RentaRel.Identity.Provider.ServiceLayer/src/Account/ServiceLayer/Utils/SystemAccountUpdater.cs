/*
 * Loads one system account inside the current data context's transaction, applies a
 * caller-supplied change to it and commits. When the account is found, the success event is
 * raised, the transaction is committed and a new SystemAccountDT is built from the changed entity.
 * When it is missing, the not-found event is raised and null is returned without a commit.
 */
using System;
using RentaRel.Framework.Data;
using Vip.DomainModel.Events;
using Vip.DomainModel.Account;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data.Entities;

namespace Account.ServiceLayer.Utils
{
    internal class SystemAccountUpdater
    {
        private readonly ISystemAccountRepository m_accountRepository;

        internal SystemAccountUpdater(ISystemAccountRepository a_accountRepository)
        {
            m_accountRepository = a_accountRepository;
        }

        internal SystemAccountDT CustomUpdate(Int32? a_accountId, String a_loginName, Action<SystemAccount> a_updateAction)
        {
            TraceInfoHelper.TraceInformation();
            using (ITransaction transaction = DataContext.Current().ContinueTransaction())
            {
                SystemAccount account = null;

                // The id wins when present, and the login name is tried only when the id is null;
                // if both are absent the account stays null.
                Int32? result = a_accountId;
                if (result.HasValue)
                    account = DataContext.Current().GetById<SystemAccount>(a_accountId);
                else if (!String.IsNullOrEmpty(a_loginName))
                    account = m_accountRepository.GetByName(a_loginName);

                if (account != null)
                {
                    // If the action throws, no event is raised and the transaction is disposed
                    // without Commit.
                    a_updateAction(account);
                    DomainEvents.ActionSuccess.Raise();
                    transaction.Commit();
                    return new SystemAccountDT(account);
                }
                else
                {
                    DomainEvents.AccountNotFound.Raise();
                    return null;
                }
            }
        }

    }
}
