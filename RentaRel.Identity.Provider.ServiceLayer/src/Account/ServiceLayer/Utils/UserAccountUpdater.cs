/*
 * Changes user accounts in two ways. CustomUpdate loads an account by id or login name inside the
 * current transaction and applies the caller's action, then raises the success event and commits;
 * when no account is found it raises the not-found event and returns null.
 * UpdateLoginDateByPlainSQL writes the last successful or failed login date straight to the
 * AccountUser table with a parameterized command on the data context's connection.
 */
using System;
using Vip.DomainModel.Account;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Account.ServiceLayer.Utils
{
    internal class UserAccountUpdater
    {
        private readonly IUserAccountRepository m_accountRepository;

        internal UserAccountUpdater(IUserAccountRepository a_accountRepository)
        {
            m_accountRepository = a_accountRepository;
        }

        internal UserAccountDT CustomUpdate(Int32? a_accountId, String a_loginName, Action<UserAccount> a_updateAction)
        {
            TraceInfoHelper.TraceInformation();
            using(ITransaction transaction = DataContext.Current().ContinueTransaction())
            {
                UserAccount account = null;
                
                Int32? result = a_accountId;
                if(result.HasValue)
                        account = DataContext.Current().GetById<UserAccount>(a_accountId);
                    else if (!String.IsNullOrEmpty(a_loginName))
                        account = m_accountRepository.GetByName(a_loginName);

                    if (account != null)
                    {
                        // If the action throws, neither event is raised and the transaction is
                        // disposed without Commit.
                        a_updateAction(account);
                        DomainEvents.ActionSuccess.Raise();
                        transaction.Commit();
                        return new UserAccountDT(account);
                    }
                    else
                    {
                        DomainEvents.AccountNotFound.Raise();
                        return null;
                    }
                }
        }

        internal void UpdateLoginDateByPlainSQL(int a_accountId, DateTime loginDate, bool loginSuccessfull)
        {
            var dbConnection = DataContext.Current().GetConnection();
            using(var cmd = dbConnection.CreateCommand())
            {
                var param1 = cmd.CreateParameter();
                param1.ParameterName = "pId";
                param1.DbType = System.Data.DbType.Int32;
                param1.Value = a_accountId;

                var param2 = cmd.CreateParameter();
                param2.ParameterName = "pLoginDate";
                param2.DbType = System.Data.DbType.DateTime;
                param2.Value = loginDate;

                // The flag only picks the column: true sets the last successful login date and
                // false sets the last failed one, in each case for the row whose ACCUSR_ID
                // matches.
                if(loginSuccessfull)
                    cmd.CommandText = "UPDATE AccountUser SET ACCUSR_LAST_SUCESS_LOGGING_DATE = @pLoginDate WHERE ACCUSR_ID = @pId";
                else
                    cmd.CommandText = "UPDATE AccountUser SET ACCUSR_LAST_FAILURE_LOGGING_DATE = @pLoginDate WHERE ACCUSR_ID = @pId";

                cmd.Parameters.Add(param2);
                cmd.Parameters.Add(param1);
                // The connection is opened only when it is not already open and is not closed
                // here, so it stays with the data context.
                if(dbConnection.State != System.Data.ConnectionState.Open)
                    dbConnection.Open();

                // An id with no matching row updates nothing and raises no error here.
                cmd.ExecuteNonQuery();
            }
        }
    }
}
