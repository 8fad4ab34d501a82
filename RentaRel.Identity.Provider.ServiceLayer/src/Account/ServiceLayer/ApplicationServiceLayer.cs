/*
 * Lists the applications linked to a user, the applications outside that set, and all
 * applications, and checks one user's membership in one application. Every query goes through the
 * injected repository's FindApplications, which takes nine positional filter, paging and sort
 * arguments plus an out total, and the results are projected to ApplicationDT. Activation and
 * deactivation do not use the repository. Instead they load both entities through the ambient
 * DataContext inside one transaction. Their success or failure is signalled by raising
 * DomainEvents rather than by a return value or an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using Account.ServiceLayer;
using Account.ServiceLayer.Utils;
using Vip.DomainModel.Account;
using Vip.DomainModel.Application;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Base;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using RentaRel.Framework.Environment;
using RentaRel.Framework.Log;

namespace Account.ServiceLayer
{
    /// <summary>
    /// Implementation of subsystem dedicated to application management.
    /// </summary>
    public class ApplicationServiceLayer : IApplicationServiceLayer
    {
        /// <summary>
        /// Used only by the query methods.
        /// </summary>
        private readonly IApplicationRepository m_applicationRepository;

        /// <summary>
        /// Parameters are set by Unity.
        /// </summary>
        /// <param name="a_applicationRepository"></param>
        public ApplicationServiceLayer(IApplicationRepository a_applicationRepository)
        {
            m_applicationRepository = a_applicationRepository;
        }

        #region Query methods

        /// <summary>
        /// The principal-permission demand checks the current thread principal for the role before
        /// the body runs and throws a security exception when the role is missing.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<ApplicationDT> GetApplicationsForUser(Int32 a_userId,
                                                               Int32[] a_filterByApps,
                                                               Int32? a_start,
                                                               Int32? a_records,
                                                               String a_strSortBy,
                                                               Boolean? a_bAscending,
                                                               out Int32 a_total)
        {

            // The user id goes in the second argument, and the caller's app filter, paging and
            // sort pass through unchanged; a_total is whatever the repository reports for this
            // query.
            IEnumerable<Vip.DomainModel.Application.Application> apps = m_applicationRepository.FindApplications(null, a_userId, null, null, a_filterByApps,
                                                    a_start, a_records, a_strSortBy, a_bAscending, out a_total);
            // The projection to ApplicationDT is deferred, so the DTs are only built when the
            // caller enumerates the result.
            return apps.Select(x => new ApplicationDT(x));
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<ApplicationDT> GetAppsNotActivatedForAccount(Int32 a_userId,
                                                               Int32[] a_filterByApps,
                                                               Int32? a_start,
                                                               Int32? a_records,
                                                               String a_strSortBy,
                                                               Boolean? a_bAscending,
                                                               out Int32 a_total)
        {
            // The first query lists every application of the user, unpaged and unsorted, only so
            // that their ids can be handed to the second query as its fourth argument. Its out
            // total is overwritten by the second call, so a_total reflects only the final query.
            Int32[] activedApps = m_applicationRepository.FindApplications(null, a_userId, null, null, null,
                                                                        null, null, null, null, out a_total).Select(x => x.Id).ToArray();

            return
                m_applicationRepository.FindApplications(null, null, null, activedApps, a_filterByApps, a_start, a_records,
                                                          a_strSortBy, a_bAscending, out a_total).Select(x => new ApplicationDT(x));
        }

        /// <summary>
        /// Carries no role demand, unlike the other query methods. It filters by application id and
        /// user name together.
        /// </summary>
        public Boolean IsUserInApplication(String a_userName, Int32 a_applicationID)
        {
            Int32 total;
            IList<Vip.DomainModel.Application.Application> apps = m_applicationRepository.FindApplications(a_applicationID, null, a_userName, null, null, null, null, null, null, out total);
            // Both conditions must hold, so an empty list makes the result false even when the
            // repository reports a positive total.
            return apps.Count > 0 && total > 0;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<ApplicationDT> GetAllApplication()
        {
            // No filter, paging or sort is applied, and the reported total is discarded.
            return m_applicationRepository.FindApplications(null, null, null, null, null, null, null, null, null, out var sum).Select(o => new ApplicationDT(o));
        }
        #endregion

        #region Activation methods
        /// <summary>
        /// Both entities are loaded in the same transaction as the change, and the transaction is
        /// committed whether or not they were found. A missing account or application raises
        /// ActivationError instead of throwing.
        /// </summary>
        public void ActivateAccountInApplication(int a_userID, int a_applicationID)
        {
            TraceInfoHelper.TraceInformation();
            using (var tran = DataContext.Current().BeginTransaction())
            {
                Vip.DomainModel.Account.Account account = DataContext.Current().GetById<Vip.DomainModel.Account.Account>(a_userID);

                // Failoverprotection for Lazy Loaing reviled by unit tests
                if (account != null)
                    NHibernate.NHibernateUtil.Initialize(account.Applications);

                var application = DataContext.Current().GetById<Vip.DomainModel.Application.Application>(a_applicationID);

                if (account != null && application != null)
                {
                    account.ActivateInApplication(application);
                    // The success event is raised before Commit, while the transaction is still
                    // open.
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.ActivationError.Raise();
                }
                // On the error path nothing was changed, so this commit only closes the
                // transaction.
                tran.Commit();
            }
        }

        /// <summary>
        /// Mirrors ActivateAccountInApplication step for step, but calls DeactivateInApplication
        /// and raises the deactivation events instead.
        /// </summary>
        public void DeactivateAccountInApplication(int a_userID, int a_applicationID)
        {
            TraceInfoHelper.TraceInformation();
            using (var tran = DataContext.Current().BeginTransaction())
            {
                Vip.DomainModel.Account.Account account = DataContext.Current().GetById<Vip.DomainModel.Account.Account>(a_userID);

                // Failoverprotection for Lazy Loaing reviled by unit tests
                if (account != null)
                    NHibernate.NHibernateUtil.Initialize(account.Applications);

                Vip.DomainModel.Application.Application application = DataContext.Current().GetById<Vip.DomainModel.Application.Application>(a_applicationID);

                if (account != null && application != null)
                {
                    account.DeactivateInApplication(application);
                    DomainEvents.DeactivationSuccess.Raise();
                }
                else
                {
                    DomainEvents.DeactivationError.Raise();
                }
                tran.Commit();
            }
        }
        #endregion
    }
}
