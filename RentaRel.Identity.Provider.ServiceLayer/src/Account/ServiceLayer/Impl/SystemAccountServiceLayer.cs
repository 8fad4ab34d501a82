/*
 * Creates, reads, searches, updates, activates and removes system accounts, and exchanges them
 * with other nodes as syndication items. Reads go through private _INT helpers shared by the
 * role-checked and the _WCF entry points. Writes first check that the name and system name are
 * unique, then either insert inside their own transaction or pass a mutating lambda to
 * SystemAccountUpdater. Failures are reported through DomainEvents, with null returned where a
 * result is expected. As an IVersionProvider it lists the accounts changed since a date and
 * applies incoming versions by Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Security.Permissions;
using Account.ServiceLayer.Interfaces;
using Account.ServiceLayer.Utils;
using DataTableConverter;
using History.DomainModel;
using History.ServiceLayer.Versions;
using Vip.DomainModel.Account;
using Vip.DomainModel.Account.Versions;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using RentaRel.Framework.Log;

namespace Account.ServiceLayer.Impl
{
    public class SystemAccountServiceLayer : BaseServiceLayer, ISystemAccountServiceLayer, IVersionProvider
    {
        /// <summary>
        /// Used only for the account-name uniqueness check; system-account lookups go through
        /// m_accRepository.
        /// </summary>
        private readonly IAccountRepository m_repository;
        private readonly ISystemAccountRepository m_accRepository;
        /// <summary>
        /// Built over the same system-account repository; every in-place change goes through its
        /// CustomUpdate.
        /// </summary>
        private readonly SystemAccountUpdater m_accUpdationgTool;

        public SystemAccountServiceLayer(ISystemAccountRepository a_accountRepository, IAccountRepository a_repository)
        {
            m_repository = a_repository;
            m_accRepository = a_accountRepository;
            m_accUpdationgTool = new SystemAccountUpdater(a_accountRepository);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public SystemAccountDT GetAccountById(int a_systemId)
        {
            return GetAccountById_INT(a_systemId);
        }

        /// <summary>
        /// Unlike the other public lookups, this one carries no role demand.
        /// </summary>
        public SystemAccountDT GetAccountByName(string a_accountName)
        {
            return GetAccountByName_INT(a_accountName);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public SystemAccountDT GetAccountBySystemName(string a_systemName)
        {
            return GetAccountBySystemName_INT(a_systemName);
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<SystemAccountDT> FindAccounts(string a_name, string a_systemName, string a_contactFirstName, string a_contactSurname, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_allItemCount)
        {
            // ToList materializes the mapped page before returning; a_allItemCount is filled by
            // the repository call.
            return m_accRepository.FindSystemAccountsByParameters(a_name, a_systemName, a_contactFirstName, a_contactSurname, a_start, a_records, a_strOrderBy, a_bAscending, out a_allItemCount).Select(a_o => new SystemAccountDT(a_o)).ToList();         
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public SystemAccountDT CreateNewAccount(string a_name, string a_systemName, string a_contactFirstName, string a_contactSurname, string a_contactEmail, string a_contactPhoneNumber)
        {
            TraceInfoHelper.TraceInformation();

            // Passing -1 as the id to ignore means any existing account with this name or system
            // name counts as a duplicate. The check raises the event, and null is returned.
            if (!CheckUniqueFieldsWithoutDuplicates(-1, a_name, a_systemName))
            {
                return null;
            }

            using (var scope = DataContext.Current().BeginTransaction())
            {
                var account = new SystemAccount();
                account.UpdateSystemInfo(a_name, a_systemName);
                account.UpdateContactPerson(a_contactFirstName, a_contactSurname, a_contactEmail, a_contactPhoneNumber);
                DataContext.Current().Insert(account);
                DomainEvents.ActionSuccess.Raise();

                scope.Commit();

                // The DTO is built from the entity after Insert, so it carries whatever Id the
                // insert assigned.
                return new SystemAccountDT(account);
            }
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public DataTable GetDataTablefromList(IEnumerable<SystemAccountDT> a_accounts)
        {
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_accounts);
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void DeleteAccount(object a_accountId)
        {
            using (var scope = DataContext.Current().BeginTransaction())
            {
                // The id goes to DeleteById as an object; nothing here checks first that the
                // account exists.
                DataContext.Current().DeleteById(typeof(SystemAccount), a_accountId);
                DomainEvents.ActionSuccess.Raise();

                scope.Commit();
            }
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public SystemAccountDT UpdateAccount(int a_systemId, string a_name, string a_systemName, string a_contactFirstName, string a_contactSurname, string a_contactEmail, string a_contactPhoneNumber)
        {
            TraceInfoHelper.TraceInformation();

            // The account's own id is excluded, so keeping its current name or system name does
            // not count as a duplicate.
            if (!CheckUniqueFieldsWithoutDuplicates(a_systemId, a_name, a_systemName))
            {
                return null;
            }

            return m_accUpdationgTool.CustomUpdate(a_systemId, null,
                account =>
                {
                    account.UpdateSystemInfo(a_name, a_systemName);
                    account.UpdateContactPerson(a_contactFirstName, a_contactSurname, a_contactEmail, a_contactPhoneNumber);
                });
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void DeactivateAccount(int a_accountId)
        {
            m_accUpdationgTool.CustomUpdate(a_accountId, null,
                account =>
                {
                    account.Deactivate();
                });
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void ActivateAccount(int a_accountId)
        {
            m_accUpdationgTool.CustomUpdate(a_accountId, null, 
                account => 
                {
                    account.Activate();
                });
        }
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void RmoveSystemAccount(int a_accountId)
        {
            // Only an existing account is removed; a missing one raises RemoveAccountError.
            if(GetAccountById(a_accountId) != null)
            {
                // Deactivation, renaming and the removed flag share one ContinueTransaction scope
                // and are committed together.
                using (var scope = DataContext.Current().ContinueTransaction())
                {
                    DeactivateAccount(a_accountId);
                    // The name becomes "Removed " plus the current UTC time, the system name
                    // becomes the time alone, and the contact fields are emptied. UpdateAccount
                    // runs the uniqueness check on these values and returns null without changing
                    // anything if it finds a clash.
                    UpdateAccount(a_accountId, "Removed " + DateTime.UtcNow, DateTime.UtcNow.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                    SetRemovedAccount(a_accountId);
                    scope.Commit();
                }

                // The outcome is judged by reading the account again. An account that still exists
                // but is not marked removed raises RemoveAccountError, while IsRemoved or a null
                // result raises RemoveAccountSuccess.
                var dto = GetAccountById(a_accountId);
                if(dto != null && !dto.IsRemoved)
                {
                    DomainEvents.RemoveAccountError.Raise();
                }
                else
                {
                    DomainEvents.RemoveAccountSuccess.Raise();
                }
            }
            else
            {
                DomainEvents.RemoveAccountError.Raise();
            }                
        }

        /// <summary>
        /// Private step of RmoveSystemAccount; sets the removed flag through the same updater.
        /// </summary>
        private void SetRemovedAccount(int a_accountId)
        {
            m_accUpdationgTool.CustomUpdate(a_accountId, null,
                account =>
                {
                    account.SetRemoved();
                });
        }

        /// <summary>
        /// The name is checked against the general account repository first, then the system name
        /// against system accounts, so when both clash only AccountNameDuplicate is raised. A match
        /// whose Id equals a_systemId is the account being edited and is allowed.
        /// </summary>
        private bool CheckUniqueFieldsWithoutDuplicates(int a_systemId, string a_name, string a_systemName)
        {
            var userAcc = this.m_repository.GetByName(a_name);
            if (userAcc != null && userAcc.Id != a_systemId)
            {
                DomainEvents.AccountNameDuplicate.Raise();
                return false;
            }
            var user = this.m_accRepository.GetBySystemName(a_systemName);
            //Raises SystemNameDuplicate if SystemName equals existing account SystemName.
            if (user != null && user.Id != a_systemId)
            {
                DomainEvents.SystemNameDuplicate.Raise();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The _WCF entry points share the _INT lookups but carry no role demand.
        /// </summary>
        public SystemAccountDT GetAccountById_WCF(int a_systemId)
        {
            return GetAccountById_INT(a_systemId);
        }

        public SystemAccountDT GetAccountByName_WCF(string a_accountName)
        {
            return GetAccountByName_INT(a_accountName);
        }

        public SystemAccountDT GetAccountBySystemName_WCF(string a_systemName)
        {
            return GetAccountBySystemName_INT(a_systemName);
        }

        /// <summary>
        /// Static because it needs only the current DataContext; returns null when no account has
        /// that id.
        /// </summary>
        private static SystemAccountDT GetAccountById_INT(int a_systemId)
        {
            TraceInfoHelper.TraceInformation();

            var account = DataContext.Current().GetById<SystemAccount>(a_systemId);

            if (account != null)
            {
                return new SystemAccountDT(account);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the repository finds no account with that name.
        /// </summary>
        private SystemAccountDT GetAccountByName_INT(string a_accountName)
        {
            SystemAccount account = m_accRepository.GetByName(a_accountName);

            if (account != null)
            {
                return new SystemAccountDT(account);
            }
            return null;
        }

        private SystemAccountDT GetAccountBySystemName_INT(string a_systemName)
        {
            SystemAccount account = m_accRepository.GetBySystemName(a_systemName);

            if (account != null)
            {
                return new SystemAccountDT(account);
            }
            return null;
        }

        #region IVersionProvider Members

        /// <summary>
        /// Folds the version records since a_dateTime into one operation per id, loads those
        /// accounts in one GetByIds call and emits one item per loaded account. An id that GetByIds
        /// does not return gets no item.
        /// </summary>
        public IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
        {
            var lstitems = new List<SyndicationItem>();

            using (DataContext.Current().ContinueTransaction())
            {
                Dictionary<object, Operation> dicModified =
                    GetModifiedIds(VersionService.GetModifiedObjects<AccountVersion>(a_dateTime));

                foreach (SystemAccountDT obj in DataContext.Current().GetByIds<SystemAccount>(dicModified.Keys).Select(a_account => new SystemAccountDT(a_account)))
                {
                    // The operation is looked up by the DTO's Id, so the keys of dicModified must
                    // compare equal to SystemAccountDT.Id.
                    var item = GetSyndicationItem(dicModified[obj.Id], typeof(SystemAccount), obj);
                    lstitems.Add(item);
                }

                return lstitems;
            }
        }

        /// <summary>
        /// The content is expected to be a SystemAccountDT serialized the way GetSyndicationItem
        /// writes it.
        /// </summary>
        public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
        {
            return SaveVersion(a_content.ReadContent<SystemAccountDT>(), a_operation);
        }

        private static IEnumerable<SyndicationItem> SaveVersion(SystemAccountDT a_systemAccountDt, Operation a_operation)
        {
            var list = new List<SyndicationItem>();

            // Only versions of accounts that were saved earlier are accepted; an Id of 0 or below
            // throws ArgumentException.
            if (a_systemAccountDt.Id <= 0)
            {
                throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
            }

            switch (a_operation)
            {
                // Create and Modify are handled alike. The account with the incoming Id is loaded,
                // or built fresh when absent, and SetImportedValues overwrites its fields,
                // including Id.
                case Operation.Create:
                case Operation.Modify:
                    using (var transaction = DataContext.Current().ContinueTransaction())
                    {
                        var toUpdate = false;

                        var acc = DataContext.Current().GetById<SystemAccount>(a_systemAccountDt.Id);

                        if (acc == null)
                        {
                            acc = new SystemAccount();
                            toUpdate = true;
                        }

                        acc.SetImportedValues(
                            a_systemAccountDt.Id,
                            a_systemAccountDt.Name,
                            a_systemAccountDt.SystemName, a_systemAccountDt.IsActive,
                            a_systemAccountDt.IsRemoved
                            , a_systemAccountDt.ContactFirstName, a_systemAccountDt.ContactFullName,
                            a_systemAccountDt.ContactSurname
                        , a_systemAccountDt.ContactPhoneNumber, a_systemAccountDt.ContactEmail);

                        // toUpdate decides the path: a freshly built entity is inserted, and a
                        // loaded one is saved with SubmitChanges.
                        if (toUpdate && list.Count() == 0)
                        {
                            DataContext.Current().Insert(acc);
                        }
                        else
                        {
                            DataContext.Current().SubmitChanges();
                        }

                        transaction.Commit();
                    }
                    break;
                // Delete runs outside any transaction scope here, and an account that is not found
                // is skipped.
                case Operation.Delete:
                    var usrAcc = DataContext.Current().GetById<SystemAccount>(a_systemAccountDt.Id);
                    if(usrAcc != null)
                    { 
                        DataContext.Current().Delete(usrAcc);
                    }
                    break;
            }

            // No branch adds items to list, so the result is always empty.
            return list;
        }
        #endregion
    }
}
