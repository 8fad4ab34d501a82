/*
 * Routes incoming syndication items to the service that can replay them. Initialize must run
 * before anything else: it builds the NHibernate session factory, then registers data context
 * infrastructure, repositories and services in ObjectBuilder. Last, it fills m_supportedObjects
 * with one IVersionProvider per entity type, keyed by the type's full name. CanConsume and Consume
 * look that map up by the item's title, and Consume reads the operation from the summary and hands
 * the XML content to the provider's ProcessVersion.
 */
namespace Hierarchy.ServiceLayer.Versions
{
  using System;
  using System.Collections.Generic;
  using System.ServiceModel.Syndication;

  using Hierarchy.DomainModel;
  using Hierarchy.DomainModel.IRepositories;
  using Hierarchy.DomainModel.Versions;
  using Hierarchy.ServiceLayer.Interfaces;
  using Hierarchy.ServiceLayer.Versions.MockRepositories;

  using History.DomainModel;
  using History.ServiceLayer.Impl;
  using History.ServiceLayer.Interface;
  using History.ServiceLayer.Versions;

  using RentaRel.Framework;
  using RentaRel.Framework.Data;
  using RentaRel.Framework.Data.Entities.NHibernate5;

  public class FeedConsumer : IFeedConsumable
  {
    /// <summary>
    /// Keys are CLR full type names such as typeof(UnitType).FullName; the map stays empty until
    /// Initialize runs, so CanConsume returns false for every item before then.
    /// </summary>
    private Dictionary<string, IVersionProvider> m_supportedObjects = new Dictionary<string, IVersionProvider>();

    public FeedConsumer()
    {
    }

    public bool CanConsume(SyndicationItem a_syndicationItem)
    {
      return m_supportedObjects.ContainsKey(a_syndicationItem.Title.Text);
    }

    public IEnumerable<SyndicationItem> Consume(SyndicationItem a_syndicationItem)
    {
      XmlSyndicationContent content = a_syndicationItem.Content as XmlSyndicationContent;

      // Items whose content is not XML are skipped with an empty result rather than an error.
      if (content != null)
      {
        IVersionProvider service = GetService(a_syndicationItem.Title.Text);
        // The summary must hold the integer value of an Operation; non-numeric text makes
        // Int32.Parse throw, while any integer casts to the enum without a check.
        Operation operation = (Operation) Int32.Parse(a_syndicationItem.Summary.Text);

        return service.ProcessVersion(content, operation);
      }

      return new List<SyndicationItem>();
    }

    private IVersionProvider GetService(string a_strTypeFullName)
    {
      if (m_supportedObjects.ContainsKey(a_strTypeFullName))
      {
        return m_supportedObjects[a_strTypeFullName];
      }

      // Reached only when Consume gets a title that CanConsume would reject, for example an entity
      // type with no entry in the map.
      throw new ArgumentException("Dla zadanego typu nie zdefiniowano mapowania");
    }

    public void Initialize()
    {
      // ORM providers setup
      var cfg = new NHibernate.Cfg.Configuration();
      // Reads NHibernate settings from its default configuration source; the session factory built
      // from them is registered for the data context factory.
      cfg.Configure();

      // Register this instance with the container.
      ObjectBuilder.RegisterInstance(cfg.BuildSessionFactory());

      // Recipient for the persistence entities - the cache used by NHibernate
      ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();
      // Transaction manager.
      ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>("Default", Scope.PerThread);
      // DataContextFactory
      ObjectBuilder.RegisterType<IDataContextFactory, NHibernateDataContextFactory>("Default", Scope.PerThread);

      //Repositories
      ObjectBuilder.RegisterType<IUnitRepository, UnitMockRepository>();
      // Repository interfaces are bound to the MockRepositories implementations; only the version
      // repository uses the data-access implementation.
      ObjectBuilder.RegisterType<IUnitTypeRepository, UnitTypeMockRepository>();
      ObjectBuilder.RegisterType<IRelationRepository, RelationMockRepository>();
      ObjectBuilder.RegisterType<IHierarchyRepository, PersonHierarchyMockRepository>();
      ObjectBuilder.RegisterType<IUnitHierarchyRepository, UnitHierarchyMockRepository>();
      ObjectBuilder.RegisterType<IPersonRepository, PersonMockRepository>();
      ObjectBuilder.RegisterType<IProfile2UnitRepository, Profile2UnitMockRepository>();
      ObjectBuilder.RegisterType<History.DomainModel.IRepositories.IVersionRepository, History.DataAccess.Repositories.VersionRepository>();

      //Services
      ObjectBuilder.RegisterType<IUnitServices, ServiceLayer.Impl.UnitServicesImpl>();
      ObjectBuilder.RegisterType<IUnitTypeServices, ServiceLayer.UnitTypeServicesImpl>();
      ObjectBuilder.RegisterType<IPersonServices, ServiceLayer.Impl.PersonServicesImpl>();
      ObjectBuilder.RegisterType<IHierarchyServices<Unit>, ServiceLayer.Impl.UnitHierarchyServicesImpl>();
      ObjectBuilder.RegisterType<IHierarchyServices<Person >, ServiceLayer.Impl.PersonHierarchyServicesImpl>();
      ObjectBuilder.RegisterType<IPersonRelationServices, ServiceLayer.Impl.PersonRelationServicesImpl>();

      ObjectBuilder.RegisterType<IUnitRelationServices, Hierarchy.ServiceLayer.Impl.UnitRelationServicesImpl>();
      ObjectBuilder.RegisterType<IUnitHierarchyRelationServices, Hierarchy.ServiceLayer.Impl.UnitHierarchyRelationServicesImpl>();
      ObjectBuilder.RegisterType<IHistoryService, HistoryService>();
      ObjectBuilder.RegisterType<IVersionService, VersionServiceImpl>();
      ObjectBuilder.RegisterType<History.ServiceLayer.Interface.IModuleMapper, HierarchyMapper>();

      // Map modified entity type to service type
      m_supportedObjects.Add(typeof (UnitType).FullName,
        ObjectBuilder.GetInstance<IUnitTypeServices>());

      m_supportedObjects.Add(typeof (Unit).FullName,
        ObjectBuilder.GetInstance<IUnitServices>());

      // Person hierarchies and unit hierarchies go to separate IHierarchyServices instances,
      // picked by their generic argument.
      m_supportedObjects.Add(typeof (Hierarchy<Person>).FullName,
        ObjectBuilder.GetInstance<IHierarchyServices<Person>>());
      
      m_supportedObjects.Add(typeof (UnitHierarchy).FullName,
        ObjectBuilder.GetInstance<IHierarchyServices<Unit>>());

      m_supportedObjects.Add(typeof (UnitRelation).FullName,
        ObjectBuilder.GetInstance<IUnitRelationServices>());

      m_supportedObjects.Add(typeof (Relation<Person>).FullName,
        ObjectBuilder.GetInstance<IPersonRelationServices>());

      m_supportedObjects.Add(typeof (HierarchyRelation<Unit>).FullName,
        ObjectBuilder.GetInstance<IUnitHierarchyRelationServices>());

    }
  }
}
