/*
 * Exposes lookup, search, create, rename, delete, activate, deactivate and publish operations on
 * Application records, and returns ApplicationDT copies rather than domain objects. Lookups by id
 * and all writes go through DataContext.Current(), while name lookups and filtered paging go
 * through the injected repository. Each write opens a transaction on the current context, loads or
 * builds the record, and raises a DomainEvents signal for success or failure before committing.
 * Most public methods demand the VIP_USER_EDT role, while the _WCF entry points reach the shared
 * _INT helpers without that attribute.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Security.Permissions;
using DataTableConverter;
using RentaRel.Framework.Data;
using Vip.DomainModel.Application;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data.Entities;

namespace Application.ServiceLayer
{
    public class ApplicationServicesImpl : IApplicationServices
    {
        /// <summary>
        /// Prefix for every trace line, which gives entries such as ApplicationModule:GetById.
        /// </summary>
        private const string MODULE = "ApplicationModule";

        /// <summary>
        /// Used only for name lookups and parameterised searches; id lookups and writes go through
        /// DataContext.Current() instead.
        /// </summary>
        private readonly IApplicationRepository m_appRepository;

        public ApplicationServicesImpl(IApplicationRepository appRepository)
        {
            this.m_appRepository = appRepository;
        }

        /// <summary>
        /// Frame 0 of the new StackTrace is this helper, so frame 1 is the method that called it,
        /// and the null check skips logging when there is no such frame. When GetByName calls
        /// GetByName_INT, the name logged is GetByName_INT.
        /// </summary>
        private static void TraceInformation()
        {
            var stackTrace = new StackTrace();
            if (stackTrace.GetFrame(1) != null)
                Trace.TraceInformation($"{MODULE}:{stackTrace.GetFrame(1).GetMethod().Name}");
        }

        /// <summary>
        /// The role demand is checked against the current thread principal before the body runs,
        /// and a caller without the role gets a security exception.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ApplicationDT GetById(int a_id)
        {
            TraceInformation();
                                        
            // Read without a transaction, and a null result for an unknown id is passed back to
            // the caller as null.
            var l_application = DataContext
                                .Current()
                                .GetById<Vip.DomainModel.Application.Application>(a_id);                                                
            if (l_application == null)
            {
                return null;
            }

            return new ApplicationDT(l_application);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ApplicationDT GetByName(string a_name)
        {
            // Delegates so that this role-checked entry point and GetByName_WCF share one lookup.
            return this.GetByName_INT(a_name);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<ApplicationDT> Find(string a_name, bool? a_active, bool? a_publish, int a_start, int a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
        {
            // Passes the caller's sort column and direction through; a_totalCount is filled by the
            // repository and is not a count of the returned page.
            return this.Find_INT(a_name, a_active, a_publish, a_start, a_records, a_strSortBy, a_bAscending, out a_totalCount);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void ActivateApplication(int a_id)
        {
            TraceInformation();
            // The load, the state change, the event and Commit all happen inside one transaction.
            // It is committed even when the id is not found, and in that case ActivationError is
            // raised instead of ActionSuccess.
            using (var l_tran = DataContext.Current().BeginTransaction())
            {
                var l_application = DataContext
                                    .Current()
                                    .GetById<Vip.DomainModel.Application.Application>(a_id);
                if (l_application != null)
                {
                    l_application.Activate();
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.ActivationError.Raise();
                }
                l_tran.Commit();
            }
        }

        /// <summary>
        /// Follows the same flow as ActivateApplication, but calls Deactivate and raises
        /// DeactivationError when the id is unknown.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void DeactivateApplication(int a_id)
        {
            TraceInformation();
            using (var l_tran = DataContext.Current().BeginTransaction())
            {
                var l_application = DataContext
                                    .Current()
                                    .GetById<Vip.DomainModel.Application.Application>(a_id);

                if (l_application != null)
                {
                    l_application.Deactivate();
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.DeactivationError.Raise();
                }
                l_tran.Commit();
            }            
        }

        /// <summary>
        /// Follows the same flow with Publish and PublishingError; a published record is later
        /// refused by RemoveApplication.
        /// </summary>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void PublishApplication(int a_id)
        {
            TraceInformation();
            using (var l_tran = DataContext.Current().BeginTransaction())
            {
                var l_application = DataContext
                                    .Current()
                                    .GetById<Vip.DomainModel.Application.Application>(a_id);

                if(l_application != null)
                {
                    l_application.Publish();
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.PublishingError.Raise();
                }
                l_tran.Commit();
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ApplicationDT CreateNewApplication(string a_name, string a_description)
        {
            TraceInformation();
            using (var l_tran = DataContext.Current().BeginTransaction())
            {
                // Both strings are trimmed before the domain object is built, so a name of "
                // Sales " is passed on as "Sales".
                var l_newApp = new Vip.DomainModel.Application.Application(a_name.Trim(), a_description.Trim());
                DataContext
                .Current()
                .Insert(l_newApp);
                DomainEvents.ActionSuccess.Raise();

                l_tran.Commit();

                // The transfer object is built after Commit from the same instance that was
                // inserted.
                return new ApplicationDT(l_newApp);               
            }           
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ApplicationDT UpdateApplication(int a_id, string a_name, string a_description)
        {
            TraceInformation();
            using (var l_tran = DataContext.Current().BeginTransaction())
            {
                var l_application = DataContext
                                    .Current()
                                    .GetById<Vip.DomainModel.Application.Application>(a_id);

                // On success the transaction commits and the event is raised before returning, so
                // the later Commit is reached only when the id was not found and Error was raised.
                if (l_application != null)
                {
                    l_application.Rename(a_name.Trim(), a_description.Trim());
                    l_tran.Commit();
                    DomainEvents.ActionSuccess.Raise();                    
                    return new ApplicationDT(l_application);
                }
                else
                {
                    DomainEvents.Error.Raise();
                }
                l_tran.Commit();

                return null;
            }
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public bool RemoveApplication(int a_id)
        {
            TraceInformation();
            using (var l_tran = DataContext.Current().BeginTransaction())
            {
                var l_application = DataContext
                                    .Current()
                                    .GetById<Vip.DomainModel.Application.Application>(a_id);

                if (l_application != null)
                {
                    // A published application is not deleted: the method returns false before
                    // Commit is reached and leaves the transaction to the using block's disposal.
                    if (l_application.Published == true)
                    {
                        DomainEvents.CannotDeletePublishedApplication.Raise();
                        return false;
                    }
                    DataContext.Current().Delete(l_application);
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.RemoveError.Raise();
                }
                l_tran.Commit();
            }

            // Also reached when no record had the id. That case returns true with RemoveError
            // raised, so callers can tell it apart only through the event.
            return true;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public DataTable GetDataTableApplication(IEnumerable<ApplicationDT> a_applicationsCollection)
        {
            // Turns the sequence into a DataTable through the ConvertToDataTable extension, and no
            // trace line is written here.
            return a_applicationsCollection.ConvertToDataTable();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public bool IsValidName(int? a_id, string a_name)
        {
            TraceInformation();
            // Names are checked after trimming, so whitespace-only input fails with
            // RenameErrorEmptyName.
            if (string.IsNullOrEmpty(a_name.Trim()))
            {
                DomainEvents.RenameErrorEmptyName.Raise();
                return false;
            }
            // Calls the public GetByName, so its role demand is evaluated again.
            var l_apps = this.GetByName(a_name.Trim());
            // A match with the same id is the record being renamed, so it passes. With a_id 5, a
            // stored match with Id 5 is accepted while one with Id 7 fails. With a_id null, the
            // lifted comparison makes any match fail, as for a new application.
            if (l_apps != null
                && l_apps.Id != a_id)
            {
                DomainEvents.RenameErrorNameExist.Raise();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Performs the same lookup as GetByName but carries no PrincipalPermission attribute.
        /// </summary>
        public ApplicationDT GetByName_WCF(string a_name)
        {
            return this.GetByName_INT(a_name);
        }

        public ApplicationDT GetByName_INT(string a_name)
        {
            TraceInformation();

            var l_application = this.m_appRepository.FindByName(a_name);

            // No match yields null rather than an empty transfer object.
            if (l_application == null)
            {
                return null;
            }

            return new ApplicationDT(l_application);
        }

        public IEnumerable<ApplicationDT> Find_WCF(string a_name, bool? a_active, bool? a_publish, int a_start, int a_records, out int a_totalCount)
        {
            // Passes null for both the sort column and the direction, so callers of this entry
            // point cannot choose ordering.
            return this.Find_INT(a_name, a_active, a_publish, a_start, a_records, null, null, out a_totalCount);
        }

        public IEnumerable<ApplicationDT> Find_INT(string a_name, bool? a_active, bool? a_publish, int a_start, int a_records, string a_strOrderBy, bool? a_bAscending, out int a_totalCount)
        {
            TraceInformation();

            // Select is deferred, so each ApplicationDT is built while the caller enumerates, and
            // a_totalCount is already set when this returns.
            return this.m_appRepository
                .FindByParameters(a_name, a_active, a_publish, a_start, a_records, a_strOrderBy, a_bAscending, out a_totalCount)
                .Select(x => new ApplicationDT(x));
        }
    }
}
