/*
 * Receives version feed items and applies them through the attribute services. Initialize must run
 * first. It builds an NHibernate session factory from the default configuration and registers
 * repositories and services in ObjectBuilder. It then maps the full type names of AttributeItem
 * and AttributeTemplate to the IAttributeServices instance. CanConsume checks a feed item's title
 * against that map. Consume reads the operation number from the item's summary and passes the XML
 * content to the mapped version provider.
 */
namespace Attribute.ServiceLayer.Versions
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel.Syndication;
    using Attribute.DomainModel;
    using Attribute.DomainModel.IRepositories;
    using Attribute.DomainModel.Versions.Repositories;
    using Attribute.ServiceLayer.Impl;
    using Attribute.ServiceLayer.Interfaces;
    using History.DomainModel;
    using History.DomainModel.IRepositories;
    using History.ServiceLayer.Interface;
    using History.ServiceLayer.Versions;
    using NHibernate;
    using NHibernate.Cfg;
    using RentaRel.Framework;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities.NHibernate5;

    /// <summary>
    /// Konsument wersji na feed'zie udostępnanym z subsystemu.
    /// </summary>
    public class FeedConsumer : IFeedConsumable
    {
        /// <summary>
        /// Keys are type full names, compared with the feed item's Title.Text. The map stays empty
        /// until Initialize runs, so CanConsume returns false before that.
        /// </summary>
        private Dictionary<string, IVersionProvider> m_supportedObjects = new Dictionary<string, IVersionProvider>();

        /// <summary>
        /// Sprawdza czy dany element może być skonsumowany.
        /// </summary>
        /// <param name="a_syndicationItem">Element do skonsumowania.</param>
        /// <returns>True, jeśli element może być skonsumowany.</returns>
        public bool CanConsume(SyndicationItem a_syndicationItem)
        {
            return this.m_supportedObjects.ContainsKey(a_syndicationItem.Title.Text);
        }

        /// <summary>
        /// Konsumuje element feed'a.
        /// </summary>
        /// <param name="a_syndicationItem">Element do skonsumowania.</param>
        /// <returns>Dane o zmienionym obiekcie.</returns>
        public IEnumerable<SyndicationItem> Consume(SyndicationItem a_syndicationItem)
        {
            // Items whose content is not XML are skipped and yield an empty list.
            XmlSyndicationContent xmlContent = a_syndicationItem.Content as XmlSyndicationContent;
            if (xmlContent != null)
            {
                IVersionProvider service = this.GetService(a_syndicationItem.Title.Text);
                // int.Parse throws on a summary that is not a number. The cast to Operation
                // accepts any integer value.
                Operation operation = (Operation)int.Parse(a_syndicationItem.Summary.Text);

                return service.ProcessVersion(xmlContent, operation);
            }

            return new List<SyndicationItem>();
        }

        /// <summary>
        /// Metoda inicjalizująca konfigurację.
        /// </summary>
        public void Initialize()
        {
            Configuration conf = new Configuration();
            // With no arguments, NHibernate reads its default configuration source. The session
            // factory below is built from that configuration.
            conf.Configure();

            ISessionFactory sessionFactory = conf.BuildSessionFactory();

            // The session factory is registered as an instance so later ObjectBuilder resolutions
            // can obtain it.
            ObjectBuilder.RegisterInstance(sessionFactory);
            ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();
            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("Default", Scope.Singleton);
            ObjectBuilder.RegisterType<IDataContextFactory, NHibernateDataContextFactory>("Default", Scope.Singleton);
            // The attribute repositories registered here are the types named "Mock". The history
            // and version repositories come from History.DataAccess.
            ObjectBuilder.RegisterType<IAttributeRepository, AttributeMockRepository>();
            ObjectBuilder.RegisterType<IAttributeTemplateRepository, AttributeTemplateMockRepository>();
            ObjectBuilder.RegisterType<IAttributesLayoutRepository, AttributesLayoutMockRepository>();
            ObjectBuilder.RegisterType<IAttributeConfigurationRepository, AttributeConfigurationMockRepository>();
            ObjectBuilder.RegisterType<IHistoryItemRepository, History.DataAccess.Repositories.HistoryItemRepository>();
            ObjectBuilder.RegisterType<IVersionRepository, History.DataAccess.Repositories.VersionRepository>();

            ObjectBuilder.RegisterType<IAttributeServices, AttributeServicesImpl>();
            ObjectBuilder.RegisterType<IHistoryService, History.ServiceLayer.Impl.HistoryService>();
            ObjectBuilder.RegisterType<IVersionService, History.ServiceLayer.Impl.VersionServiceImpl>();

            // Both type names resolve to IAttributeServices. Dictionary.Add throws
            // ArgumentException on an existing key, so Initialize can run only once per instance.
            this.m_supportedObjects.Add(typeof(AttributeItem).FullName, ObjectBuilder.GetInstance<IAttributeServices>());
            this.m_supportedObjects.Add(typeof(AttributeTemplate).FullName, ObjectBuilder.GetInstance<IAttributeServices>());
        }

        private IVersionProvider GetService(string a_strTypeFullName)
        {
            if (this.m_supportedObjects.ContainsKey(a_strTypeFullName))
            {
                return this.m_supportedObjects[a_strTypeFullName];
            }

            // This is reached only for titles missing from the map, which CanConsume would already
            // have rejected.
            throw new ArgumentException("Dla zadanego typu nie zdefiniowano mapowania");
        }
    }
}
