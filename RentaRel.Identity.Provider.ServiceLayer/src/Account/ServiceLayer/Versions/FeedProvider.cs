/*
 * Publishes changes to user and system accounts as feed items. Initialize registers the data
 * context infrastructure, the real account, logging and version repositories, the history and
 * version services and the account mapper in the container. GetItems then asks each account
 * service for objects modified since the given time and joins the results into one list.
 */
using System;
using System.Collections.Generic;
using History.ServiceLayer.Versions;
using RentaRel.Framework;
using RentaRel.Framework.Data.Entities.NHibernate5;
using RentaRel.Framework.Data;
using Account.ServiceLayer.Impl;
using Vip.DataAccess.Repositores;
using Vip.DomainModel.IRepositores;
using History.ServiceLayer.Interface;
using History.ServiceLayer.Impl;
using Account.ServiceLayer.Interfaces;
using System.ServiceModel.Syndication;
using History.DataAccess.Repositories;
using History.DomainModel.IRepositories;
using Vip.DomainModel.Account.Versions.MockRepositories;
using Vip.DomainModel.Account.Versions;


namespace Account.ServiceLayer.Versions
{
    public class FeedProvider : IFeedItemProvider
    {
        /// <summary>
        /// Empty until the first GetItems call, which resolves and caches the two services; after
        /// that it holds those same two instances.
        /// </summary>
        private List<IVersionProvider> m_accountProviders = new List<IVersionProvider>();

        /// <summary>
        /// Providers are resolved on first use, so the container registrations made in
        /// Initialize need not exist when this object is created.
        /// </summary>
        public FeedProvider()
        {
        }

        /// <summary>
        /// Items from user accounts come before items from system accounts, following the provider
        /// order set on first use.
        /// </summary>
        public IEnumerable<SyndicationItem> GetItems(DateTime a_startTime)
        {
            // Resolution depends on the registrations made in Initialize, so Initialize has to run
            // before the first call, and later registrations do not replace providers already
            // cached.
            if (this.m_accountProviders.Count == 0)
            {
                this.m_accountProviders.Add(ObjectBuilder.GetInstance<IUserAccountServiceLayer>());    
                this.m_accountProviders.Add(ObjectBuilder.GetInstance<ISystemAccountServiceLayer>());   
            }
            // A new list is built on each call, so callers may keep or change it without affecting
            // later calls.
            List<SyndicationItem> items = new List<SyndicationItem>();
            foreach(IVersionProvider provider in this.m_accountProviders)
            {
                items.AddRange(provider.GetModifiedObjects(a_startTime));
            }
            return items;
        }

        /// <summary>
        /// Unlike FeedConsumer.Initialize, this registers real repositories and builds no
        /// NHibernate session factory.
        /// </summary>
        public void Initialize()
        {
            ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();
            ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("Default", Scope.PerThread);
            ObjectBuilder.RegisterType<IDataContextFactory, NHibernateDataContextFactory>("Default", Scope.PerThread);

            ObjectBuilder.RegisterType<IVersionRepository, VersionRepository>();
            

            ObjectBuilder.RegisterType<IAccountRepository, AccountRepository>();            
            ObjectBuilder.RegisterType<IUserAccountServiceLayer, UserAccountServiceLayer>();
            ObjectBuilder.RegisterType<IUserAccountRepository, UserAccountRepository>();
            ObjectBuilder.RegisterType<ILoggingRepository, LoggingRepository>();
            ObjectBuilder.RegisterType<ISystemAccountRepository, SystemAccountRepository>();
            ObjectBuilder.RegisterType<ISystemAccountServiceLayer, SystemAccountServiceLayer>();
            
            ObjectBuilder.RegisterType<IHistoryService, HistoryService>();
            ObjectBuilder.RegisterType<IVersionService, VersionServiceImpl>();
            // The module mapper is registered only here, not by the consumer.
            ObjectBuilder.RegisterType<IModuleMapper, AccountMapper>();
        }
    }

}
