/*
 * Gathers syndication feed items for unit, person and hierarchy objects that changed since a given
 * time. Initialize registers implementations with ObjectBuilder (data context, repositories,
 * services and the type mapper). It then resolves seven services as IVersionProvider into
 * m_hierarchyProviders, and GetItems asks each of them for modified objects and joins the results.
 * Initialize has to run first: without it the list is empty and GetItems returns an empty list.
 * Each further call adds the seven providers again, so their items would appear repeatedly.
 */
using History.ServiceLayer.Versions;
using History.ServiceLayer.Interface;
using History.ServiceLayer.Impl;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using Hierarchy.DomainModel.Versions;
using Hierarchy.ServiceLayer.Impl;
using Hierarchy.ServiceLayer.Interfaces;
using Hierarchy.ServiceLayer.Versions.MockRepositories;
using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;
using System.Web;
using History.DomainModel.IRepositories;
using History.DataAccess.Repositories;

namespace Hierarchy.ServiceLayer.Versions
{
    public class FeedProvider : IFeedItemProvider
    {
        #region Visible members

        /// <summary>
        /// Items come grouped by provider in the order they were added in Initialize; nothing is
        /// sorted or merged, and an exception from any provider ends the whole call.
        /// </summary>
        public IEnumerable<SyndicationItem> GetItems(DateTime a_startTime)
        {
            List<SyndicationItem> versions = new List<SyndicationItem>();

            foreach (IVersionProvider provider in m_hierarchyProviders)
            {
                versions.AddRange(provider.GetModifiedObjects(a_startTime));
            }

            return versions;
        }

        public void Initialize()
        {     
            /* Registracia potrebnych implementacii*/

            #region RentaRel registrations

            ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();
            // These two are registered under the name "Default" with Scope.PerHttpSession, unlike
            // the other registrations here, which give no name or scope.
            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("Default", Scope.PerHttpSession);
            ObjectBuilder.RegisterType<IDataContextFactory, NHibernateDataContextFactory>("Default", Scope.PerHttpSession);

            ObjectBuilder.RegisterType<IVersionRepository, VersionRepository>();

            #endregion RentaRel registrations

            /* ****************** IRepositories ****************** */

            /* Hierarchy repositories*/
            ObjectBuilder.RegisterType<IUnitRepository, UnitMockRepository>();
            // This registration and the one before it bind the repository interfaces to classes in
            // the MockRepositories namespace, whose members throw NotImplementedException.
            ObjectBuilder.RegisterType<IUnitTypeRepository, UnitTypeMockRepository>();
            ObjectBuilder.RegisterType<IRelationRepository, RelationMockRepository>();
            ObjectBuilder.RegisterType<IHierarchyRepository, PersonHierarchyMockRepository>();
            ObjectBuilder.RegisterType<IUnitHierarchyRepository, UnitHierarchyMockRepository>();
            ObjectBuilder.RegisterType<IPersonRepository, PersonMockRepository>();
            ObjectBuilder.RegisterType<IProfile2UnitRepository, Profile2UnitMockRepository>();
            ObjectBuilder.RegisterType<IVersionRepository, VersionRepository>();

            /* ****************** Services ****************** */

            /* Organization */
            ObjectBuilder.RegisterType<IUnitServices, UnitServicesImpl>();
            ObjectBuilder.RegisterType<IUnitTypeServices, UnitTypeServicesImpl>();
            ObjectBuilder.RegisterType<IPersonServices, PersonServicesImpl>();

            /* Hierarchy */
            ObjectBuilder.RegisterType<IHierarchyServices<Unit>, UnitHierarchyServicesImpl>();
            ObjectBuilder.RegisterType<IHierarchyServices<Person>, PersonHierarchyServicesImpl>();

            /* Relations */
            ObjectBuilder.RegisterType<IUnitRelationServices, UnitRelationServicesImpl>();
            ObjectBuilder.RegisterType<IHistoryService, HistoryService>();
            ObjectBuilder.RegisterType<IVersionService, VersionServiceImpl>();

            /* Module class mappers*/
            ObjectBuilder.RegisterType<IModuleMapper, HierarchyMapper>();

            /* Unit-Hierarchy relation services */
            ObjectBuilder.RegisterType<IUnitHierarchyRelationServices, UnitHierarchyRelationServicesImpl>();
            ObjectBuilder.RegisterType<IPersonRelationServices, PersonRelationServicesImpl>();

            // Resolution must follow the registrations above, and each resolved service must
            // convert to IVersionProvider for Add to compile. The order of these calls sets the
            // order of items that GetItems returns.
            m_hierarchyProviders.Add(ObjectBuilder.GetInstance<IUnitServices>());
            m_hierarchyProviders.Add(ObjectBuilder.GetInstance<IUnitRelationServices>());
            m_hierarchyProviders.Add(ObjectBuilder.GetInstance<IHierarchyServices<Unit>>());
            m_hierarchyProviders.Add(ObjectBuilder.GetInstance<IUnitHierarchyRelationServices>());
            m_hierarchyProviders.Add(ObjectBuilder.GetInstance<IUnitTypeServices>());
            m_hierarchyProviders.Add(ObjectBuilder.GetInstance<IPersonRelationServices>());
            m_hierarchyProviders.Add(ObjectBuilder.GetInstance<IHierarchyServices<Person>>());
        }
        #endregion Visible members

        #region Private members

        /// <summary>
        /// Filled only by Initialize; empty when the provider is constructed.
        /// </summary>
        private List<IVersionProvider> m_hierarchyProviders = new List<IVersionProvider>();

        #endregion Private members
    }
}
