/*
 * Applies incoming feed items that carry versions of user and system accounts. An item's title
 * names the full type of the changed object and selects the service that handles it, and its
 * summary holds the operation as an integer. Its XML content is passed to that service's
 * ProcessVersion. Initialize must run first, because it builds the NHibernate session factory,
 * registers data access and services in the container and fills the type map; before it runs,
 * CanConsume returns false for every item and Consume throws for XML items.
 */
using System;
using System.Collections.Generic;
using History.DomainModel;
using History.ServiceLayer.Versions;
using NHibernate.Cfg;
using RentaRel.Framework;
using RentaRel.Framework.Data.Entities.NHibernate5;
using Vip.DomainModel;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data;
using History.ServiceLayer.Interface;
using Account.ServiceLayer.Impl;
using History.DomainModel.IRepositories;
using History.DataAccess.Repositories;
using History.ServiceLayer.Impl;
using Account.ServiceLayer.Interfaces;
using System.ServiceModel;
using System.ServiceModel.Syndication;
using Vip.DomainModel.Account.Versions;
using Vip.DomainModel.Account.Versions.MockRepositories;
using Vip.DataAccess.Repositores;


namespace Account.ServiceLayer.Versions
{
    public class FeedConsumer : IFeedConsumable
    {
        /// <summary>
        /// Słownik obiektów obsługiwanych przez konsumenta.
        /// Kluczem jest fullname nazwy obiektu (a nie samej jego nazwy)
        /// </summary>
        private Dictionary<string, IVersionProvider> m_supportedObjects;

        public FeedConsumer()
        {
            this.m_supportedObjects = new Dictionary<string, IVersionProvider>();
        }


        public bool CanConsume(SyndicationItem a_syndicationItem)
        {
            // Matching is exact and case-sensitive, through the dictionary's default string
            // comparer.
            return m_supportedObjects.ContainsKey(a_syndicationItem.Title.Text);
        }

        public IEnumerable<SyndicationItem> Consume(SyndicationItem a_syndicationItem)
        {
            XmlSyndicationContent content = a_syndicationItem.Content as XmlSyndicationContent;
            // Items without XML content give an empty result, and their title and summary are
            // never read.
            if(content != null)
            {
                IVersionProvider service = this.GetService(a_syndicationItem.Title.Text);
                // Int32.Parse throws FormatException on non-numeric text, and the cast accepts any
                // integer whether or not Operation defines it.
                Operation operation = (Operation)Int32.Parse(a_syndicationItem.Summary.Text);
                return service.ProcessVersion(content, operation);
            }
            return new List<SyndicationItem>();
        }

        public void Initialize()
        {
            Configuration configuration = new Configuration();
            configuration.Configure();
            ObjectBuilder.RegisterInstance<NHibernate.ISessionFactory>(configuration.BuildSessionFactory());

            ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();
            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("Default", Scope.PerThread);
            ObjectBuilder.RegisterType<IDataContextFactory, NHibernateDataContextFactory>("Default", Scope.PerThread);

            
            // Account data repositories are bound to mock types here, while the version repository
            // is the real one.
            ObjectBuilder.RegisterType<ISystemAccountRepository, MockSystemAccountRepository>();    
            ObjectBuilder.RegisterType<IAccountRepository, MockAccountRepository>();    
            ObjectBuilder.RegisterType<ILoggingRepository, MockLoggingRepository>();
            ObjectBuilder.RegisterType<IUserAccountRepository, MockUserAccountRepository>();
            
            ObjectBuilder.RegisterType<IVersionRepository, VersionRepository>();
            ObjectBuilder.RegisterType<IUserAccountServiceLayer, UserAccountServiceLayer>();
            ObjectBuilder.RegisterType<ISystemAccountServiceLayer, SystemAccountServiceLayer>();
            ObjectBuilder.RegisterType<IHistoryService, HistoryService>();
            ObjectBuilder.RegisterType<IVersionService, VersionServiceImpl>();

            // Dictionary.Add throws ArgumentException on a duplicate key, so calling Initialize
            // twice on one consumer fails here.
            this.m_supportedObjects.Add(typeof(Vip.DomainModel.Account.UserAccount).FullName, ObjectBuilder.GetInstance<IUserAccountServiceLayer>());
            this.m_supportedObjects.Add(typeof(Vip.DomainModel.Account.SystemAccount).FullName, ObjectBuilder.GetInstance<ISystemAccountServiceLayer>());
        }

        private IVersionProvider GetService(string a_strTypeFullName)
        {
            if (this.m_supportedObjects.ContainsKey(a_strTypeFullName))
            {
                return this.m_supportedObjects[a_strTypeFullName];
            }
            // Reached when Consume is called for a title that CanConsume would reject.
            throw new ArgumentException("Dla zadanego typu nie zdefiniowano mapowania");
        }

    }
}
