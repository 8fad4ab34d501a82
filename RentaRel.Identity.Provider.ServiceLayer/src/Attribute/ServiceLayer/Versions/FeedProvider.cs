/*
 * Publishes changed attribute objects as syndication items. Initialize registers the NHibernate
 * data-context types, the attribute repositories and the services in ObjectBuilder, plus
 * AttributeMapper as the IModuleMapper. It then resolves IAttributeServices and keeps it as a
 * version provider. GetItems queries every kept provider for objects modified since the given time
 * and joins their results into one list.
 */
namespace Attribute.ServiceLayer.Versions
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel.Syndication;
    using Attribute.DataAccess.Repositories;
    using Attribute.DomainModel.IRepositories;
    using Attribute.ServiceLayer.Impl;
    using Attribute.ServiceLayer.Interfaces;
    using History.DomainModel.IRepositories;
    using History.ServiceLayer.Interface;
    using History.ServiceLayer.Versions;
    using RentaRel.Framework;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities.NHibernate5;

    /// <summary>
    /// Dostawca feeda z subsystemu.
    /// </summary>
    public class FeedProvider : IFeedItemProvider
    {
        /// <summary>
        /// The list is filled only by Initialize. Before that call GetItems returns an empty list.
        /// </summary>
        private List<IVersionProvider> m_accountProviders = new List<IVersionProvider>();

        /// <summary>
        /// Metoda inicjalizująca dostawcę wersji.
        /// </summary>
        public void Initialize()
        {
            ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();
            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("Default", Scope.Singleton);
            ObjectBuilder.RegisterType<IDataContextFactory, NHibernateDataContextFactory>("Default", Scope.Singleton);
            ObjectBuilder.RegisterType<IVersionRepository, History.DataAccess.Repositories.VersionRepository>();
            ObjectBuilder.RegisterType<IAttributeRepository, AttributeRepository>();
            ObjectBuilder.RegisterType<IAttributeTemplateRepository, AttributeTemplateRepository>();
            ObjectBuilder.RegisterType<IAttributesLayoutRepository, AttributesLayoutRepository>();
            ObjectBuilder.RegisterType<IAttributeConfigurationRepository, AttributeConfigurationRepository>();
            ObjectBuilder.RegisterType<IVersionService, History.ServiceLayer.Impl.VersionServiceImpl>();
            ObjectBuilder.RegisterType<IAttributeServices, AttributeServicesImpl>();
            ObjectBuilder.RegisterType<IHistoryService, History.ServiceLayer.Impl.HistoryService>();
            ObjectBuilder.RegisterType<IVersionService, History.ServiceLayer.Impl.VersionServiceImpl>();
            // AttributeMapper pairs AttributeItem with AttributeItemVersion and AttributeTemplate
            // with AttributeTemplateVersion.
            ObjectBuilder.RegisterType<IModuleMapper, AttributeMapper>();

            // The service is resolved only after every registration above, so its dependencies can
            // be resolved from them.
            IAttributeServices appRoleService = ObjectBuilder.GetInstance<IAttributeServices>();

            // Each Initialize call appends another provider, so calling it twice makes GetItems
            // return every change twice.
            this.m_accountProviders.Add(appRoleService);
        }

        /// <summary>
        /// Pobiera dane o zmienionych obiektach od daty przekazanej jako parametr.
        /// </summary>
        /// <param name="a_startTime">Początek publikowanego zakresu.</param>
        /// <returns>Dane o zmienionych obiektach.</returns>
        public IEnumerable<SyndicationItem> GetItems(DateTime a_startTime)
        {
            List<SyndicationItem> lst = new List<SyndicationItem>();

            // Results are appended in provider order. With the single provider added in
            // Initialize, the output is exactly that provider's GetModifiedObjects result.
            foreach (IVersionProvider provider in this.m_accountProviders)
            {
                lst.AddRange(provider.GetModifiedObjects(a_startTime));
            }

            return lst;
        }
    }
}
