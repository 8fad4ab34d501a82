using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using DataTableConverter;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;
using HierarchyToApplicationIntegration.DomainModel;
using HierarchyToApplicationIntegration.DomainModel.Events;
using HierarchyToApplicationIntegration.DomainModel.IRepositories;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;

namespace HierarchyToApplicationIntegration.ServiceLayer.Impl
{
    /// <summary>
    /// Class for services related to Application repository
    /// </summary>
    public class ApplicationServicesImpl : IApplicationServices
    {
        private readonly IApplicationRepository m_appRepository;

        public ApplicationServicesImpl(IApplicationRepository appRepository)
        {
            m_appRepository = appRepository;
        }

        /// <summary>
        /// Converts every application of the list to a DataTable
        /// </summary>
        /// <param name="a_applications">List of applications</param>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public DataTable GetDataTableApplication(IEnumerable<ApplicationDT> a_applications)
        {
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_applications);
        }

        /// <summary>
        /// Get an application by unique id
        /// </summary>
        /// <param name="a_id">The id of the desired application</param>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public ApplicationDT GetById(int a_id)
        {
            return GetById_INT(a_id);
        }

        /// <summary>
        /// Find all applications by parameters
        /// </summary>
        /// <param name="a_name">Name of the searching application</param>
        /// <param name="a_active">Indicates whether the searching application is activated or not</param>
        /// <param name="a_start">Start record</param>
        /// <param name="a_records">Number of records</param>
        /// <param name="a_strSortBy">Property to be sorted by</param>
        /// <param name="a_bAscending">Indicates whether the sorting should be ascending or not</param>
        /// <param name="a_filterByApps">Array of Application ids for the users to filtered by </param>
        /// <param name="a_totalCount">Result of the total database hit count before paging</param>
        /// <returns>List of applications</returns>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<ApplicationDT> Find(string a_name, bool? a_active, int a_start,
            int a_records, string a_strSortBy, bool? a_bAscending, int[] a_filterByApps, out int a_totalCount)
        {
            return m_appRepository.FindByParameters(a_name, a_active, a_start, a_records, a_strSortBy, 
                a_bAscending, a_filterByApps, out a_totalCount).Select(x => new ApplicationDT(x));
        }

        /// <summary>
        /// Set each hierarchy by application
        /// </summary>
        /// <param name="a_applicationID">Application id for update</param>
        /// <param name="a_personHierarchyID">PersonHierarchyID for setting/updating</param>
        /// <param name="a_unitHierarchyID">UnitHierarchyID for setting/updating</param>
        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void SetHierarchy(int a_applicationID, int? a_personHierarchyID, int? a_unitHierarchyID)
        {
            using (ITransaction tx = DataContext.Current().BeginTransaction())
            {
                HierarchyToApplicationIntegration.DomainModel.Application hierarchy = DataContext.Current().GetById<HierarchyToApplicationIntegration.DomainModel.Application>(a_applicationID);
                if (hierarchy != null)
                {
                    if (a_personHierarchyID.HasValue)
                    {
                        Hierarchy<Person> perHierarchy = DataContext.Current().GetById<Hierarchy<Person>>(a_personHierarchyID);
                        hierarchy.PersonHierarchy = perHierarchy;
                    }

                    if (a_unitHierarchyID.HasValue)
                    {
                        Hierarchy<Unit> unitHierarchy = DataContext.Current().GetById<Hierarchy<Unit>>(a_unitHierarchyID);
                        hierarchy.UnitHierarchy = unitHierarchy;
                    }
                    DomainEvents.ActionSuccess.Raise();
                }
                else
                {
                    DomainEvents.Error.Raise();
                }
                tx.Commit();
            }
        }

        /// <summary>
        /// Gets application by unique id
        /// </summary>
        /// <param name="a_id">The id of the desired application</param>
        /// <returns>Application</returns>
        public ApplicationDT GetById_WCF(int a_id)
        {
            return GetById_INT(a_id);
        }

        #region Private Methods

        private static ApplicationDT GetById_INT(int a_id)
        {
            HierarchyToApplicationIntegration.DomainModel.Application app = DataContext.Current().GetById<HierarchyToApplicationIntegration.DomainModel.Application>(a_id);
            if (app == null)
            {
                return null;
            }

            return new ApplicationDT(app, app.PersonHierarchy, app.UnitHierarchy);
        }
        #endregion
    }
}
