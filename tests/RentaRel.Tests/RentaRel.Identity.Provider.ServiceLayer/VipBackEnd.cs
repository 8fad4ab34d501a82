/*
 * Prepares the PostgreSQL back end once per process and wires the service container for each test.
 * EnsureReady gives the thread a principal with the editor roles. The first time, it also runs the
 * schema script and builds the NHibernate session factory. It then registers the factory, the
 * data-context plumbing, and every repository and service the tests resolve through ObjectBuilder.
 * Scalar and Execute run raw SQL on their own connection outside any ambient transaction, for
 * seeding, checking and cleanup. Tests call EnsureReady from their constructors before any
 * ObjectBuilder lookup or SimpleDataContextManager.CreateScoped, since both rely on these
 * registrations.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using Account.ServiceLayer;
using Account.ServiceLayer.Interfaces;
using Account.ServiceLayer.Utils.CredentialsValidation;
using History.DataAccess.Repositories;
using History.DomainModel.IRepositories;
using History.ServiceLayer.Impl;
using History.ServiceLayer.Interface;
using History.ServiceLayer.Versions;
using NHibernate.Cfg;
using Npgsql;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;
using Role.ServiceLayer.Impl;
using Role.ServiceLayer.Interfaces;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// The VIP back end on PostgreSQL, joined as the identity provider's Global.asax joins it: one NHibernate
  /// configuration with the mappings of Vip.DataAccess and the listeners of the domain and service layers, the
  /// "Default" data contexts, and the repositories and services in <see cref="ObjectBuilder"/>.
  /// </summary>
  public static class VipBackEnd
  {
    /// <summary>
    /// Only Scalar and Execute use this string. The session factory takes its settings from the
    /// configuration file.
    /// </summary>
    public const string CONNECTION_STRING = "Host=127.0.0.1;Port=5432;Database=rentarel;Username=rentarel;Password=rentarel";

    /// <summary>
    /// Guards the one-time setup, since xUnit may construct test classes on several threads at
    /// once.
    /// </summary>
    private static readonly object Sm_lock = new object();
    /// <summary>
    /// This flag is set only after the schema ran and the factory was built. A failure in either
    /// step leaves it false, so the next call tries again.
    /// </summary>
    private static bool Sm_ready;
    /// <summary>
    /// Built once and registered again on every call.
    /// </summary>
    private static global::NHibernate.ISessionFactory Sm_sessionFactory;

    /// <summary>
    /// Meant for every test constructor. The principal and the registrations are set on each call,
    /// while the schema and the session factory are set up only once.
    /// </summary>
    public static void EnsureReady()
    {
      // The editor roles the services demand ([PrincipalPermission]).
      Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("vip-tests"),
        new[] { "VIP_USER_EDT", "VIP_HUNT_EDT", "VIP_HUNT_LCL_EDT", "VIP_ATTR_EDT", "VIP_HPER_EDT", "VIP_HPER__LCL_EDT" });

      // The principal is set before the lock and outside the once-only block because
      // Thread.CurrentPrincipal belongs to the calling thread, and each test may run on a
      // different thread.
      lock (Sm_lock)
      {
        if (!Sm_ready)
        {
          // The script runs as one multi-statement command on the first call in each process, so a
          // database kept between runs gets the script again.
          Execute(File.ReadAllText(SchemaPath()));

          // The configuration the identity provider reads (Configure()), shipped beside the mappings.
          var config = new Configuration().Configure(Path.Combine(Path.GetDirectoryName(SchemaPath()), "..", "hibernate.cfg.xml"));
          // The factory is built only once, and every data context made later shares it. The
          // script sits in Vip.DataAccess/sql, and the configuration file sits one folder above
          // it.
          Sm_sessionFactory = config.BuildSessionFactory();
          Sm_ready = true;
        }

        // Registered for every test: other parts' tests register their own data contexts in the same ObjectBuilder.
        ObjectBuilder.RegisterInstance(Sm_sessionFactory);
        ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();
        // Both are registered under DataContext.DefaultName as singletons, so every scope in the
        // process shares one manager and one factory.
        ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(DataContext.DefaultName, Scope.Singleton);
        ObjectBuilder.RegisterType<IDataContextFactory, NHibernateDataContextFactory>(DataContext.DefaultName, Scope.Singleton);

        ObjectBuilder.RegisterType<IAuthorizationProvider, TestAuthorizationProvider>();
        ObjectBuilder.RegisterType<CredentialsValidationFactory, CredentialsValidationFactory>();
        ObjectBuilder.RegisterType<IPasswordAuthenticationServiceLayer, PasswordAuthenticationServiceLayer>();
        ObjectBuilder.RegisterType<IUserAccountServiceLayer, global::Account.ServiceLayer.Impl.UserAccountServiceLayer>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IUserAccountRepository, Vip.DataAccess.Repositores.UserAccountRepository>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.ILoggingRepository, Vip.DataAccess.Repositores.LoggingRepository>();
        ObjectBuilder.RegisterType<ILoggingServiceLayer, global::Account.ServiceLayer.Impl.LoggingServiceLayer>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IApplicationRepository, Vip.DataAccess.Repositores.ApplicationRepository>();
        ObjectBuilder.RegisterType<IApplicationServiceLayer, ApplicationServiceLayer>();
        ObjectBuilder.RegisterType<IPasswordHistoryServiceLayer, global::Account.ServiceLayer.Impl.PasswordHistoryServiceLayer>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IPasswordHistoryRepository, Vip.DataAccess.Repositores.PasswordHistoryRepository>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IAccountRepository, Vip.DataAccess.Repositores.AccountRepository>();
        ObjectBuilder.RegisterType<ISystemAccountServiceLayer, global::Account.ServiceLayer.Impl.SystemAccountServiceLayer>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.ISystemAccountRepository, Vip.DataAccess.Repositores.SystemAccountRepository>();
        // These are the history and version services behind the change history and the replication
        // feed that other tests read.
        ObjectBuilder.RegisterType<IHistoryService, HistoryService>();
        ObjectBuilder.RegisterType<IVersionService, VersionServiceImpl>();
        ObjectBuilder.RegisterType<IHistoryItemRepository, HistoryItemRepository>();
        ObjectBuilder.RegisterType<IVersionRepository, VersionRepository>();
        ObjectBuilder.RegisterType<IRoleServices, RoleServices>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IRoleRepository, Vip.DataAccess.Repositores.RoleRepository>();
        ObjectBuilder.RegisterType<global::Role.ServiceLayer.Interfaces.IProfileServices, ProfileServices>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IProfileRepository, Vip.DataAccess.Repositores.ProfileRepository>();
        ObjectBuilder.RegisterType<IAppServices, AppServices>();
        ObjectBuilder.RegisterType<global::Role.ServiceLayer.Interfaces.IAccountServices, AccountServices>();
        ObjectBuilder.RegisterType<global::Application.ServiceLayer.IApplicationServices, global::Application.ServiceLayer.ApplicationServicesImpl>();
        // Module mappers share IModuleMapper and are told apart by name (Account, Hierarchy,
        // Attribute), so each registration sits beside the others.
        ObjectBuilder.RegisterType<IModuleMapper, global::Account.ServiceLayer.Versions.AccountMapper>("Account");
        ObjectBuilder.RegisterType<global::Hierarchy.DomainModel.IUnitRepository, global::Hierarchy.DataAccess.UnitRepository>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IUnitRepository, Vip.DataAccess.Repositores.UnitRepository>();
        ObjectBuilder.RegisterType<global::Hierarchy.DomainModel.IUnitTypeRepository, global::Hierarchy.DataAccess.UnitTypeRepository>();
        ObjectBuilder.RegisterType<global::Hierarchy.DomainModel.IRepositories.IUnitHierarchyRepository, global::Hierarchy.DataAccess.Repositories.UnitHierarchyRepository>();
        ObjectBuilder.RegisterType<global::Hierarchy.DomainModel.IPersonRepository, global::Hierarchy.DataAccess.PersonRepository>();
        ObjectBuilder.RegisterType<global::Hierarchy.DomainModel.IRepositories.IProfile2UnitRepository, global::Hierarchy.DataAccess.Profile2UnitRepository>();
        // These are the Hierarchy module's services for units, unit types, relations and
        // import/export, which the hierarchy tests resolve.
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.IUnitServices, global::Hierarchy.ServiceLayer.Impl.UnitServicesImpl>();
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.IUnitTypeServices, global::Hierarchy.ServiceLayer.UnitTypeServicesImpl>();
        ObjectBuilder.RegisterType<global::Hierarchy.DomainModel.IRelationRepository, global::Hierarchy.DataAccess.RelationRepository>();
        ObjectBuilder.RegisterType<global::Hierarchy.DomainModel.IHierarchyRepository, global::Hierarchy.DataAccess.Repositories.PersonHierarchyRepository>();
        // Each hierarchy kind gets its own closed generic, so Unit and Person hierarchies map to
        // separate implementations of IHierarchyServices<T>.
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.IHierarchyServices<global::Hierarchy.DomainModel.Unit>, global::Hierarchy.ServiceLayer.Impl.UnitHierarchyServicesImpl>();
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.IUnitRelationServices, global::Hierarchy.ServiceLayer.Impl.UnitRelationServicesImpl>();
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.IImportExportServices, global::Hierarchy.ServiceLayer.Impl.ImportExportServices>();
        ObjectBuilder.RegisterType<IModuleMapper, global::Hierarchy.ServiceLayer.Versions.HierarchyMapper>("Hierarchy");
        ObjectBuilder.RegisterType<IModuleMapper, global::Attribute.ServiceLayer.Versions.AttributeMapper>("Attribute");
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.IPersonServices, global::Hierarchy.ServiceLayer.Impl.PersonServicesImpl>();
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.IHierarchyServices<global::Hierarchy.DomainModel.Person>, global::Hierarchy.ServiceLayer.Impl.PersonHierarchyServicesImpl>();
        ObjectBuilder.RegisterType<global::Hierarchy.ServiceLayer.Interfaces.IPersonRelationServices, global::Hierarchy.ServiceLayer.Impl.PersonRelationServicesImpl>();
        ObjectBuilder.RegisterType<global::Attribute.ServiceLayer.Interfaces.IAttributeServices, global::Attribute.ServiceLayer.Impl.AttributeServicesImpl>();
        ObjectBuilder.RegisterType<global::Attribute.ServiceLayer.Interfaces.IAttributeConfigurationServices, global::Attribute.ServiceLayer.Impl.AttributeConfigurationServicesImpl>();
        ObjectBuilder.RegisterType<global::Attribute.DomainModel.IRepositories.IAttributeRepository, global::Attribute.DataAccess.Repositories.AttributeRepository>();
        ObjectBuilder.RegisterType<global::Attribute.DomainModel.IRepositories.IAttributeTemplateRepository, global::Attribute.DataAccess.Repositories.AttributeTemplateRepository>();
        ObjectBuilder.RegisterType<global::Attribute.DomainModel.IRepositories.IAttributesLayoutRepository, global::Attribute.DataAccess.Repositories.AttributesLayoutRepository>();
        ObjectBuilder.RegisterType<global::Attribute.DomainModel.IRepositories.IAttributeConfigurationRepository, global::Attribute.DataAccess.Repositories.AttributeConfigurationRepository>();
        ObjectBuilder.RegisterType<global::ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices, global::ProfileToHierarchy.ServiceLayer.Impl.ProfileServicesImpl>();
        ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IProfile2UnitRepository, Vip.DataAccess.Repositores.Profile2UnitRepository>();
        // The events service and repository are what IntegrationEventsAreFoundByAccountAndPeriod
        // resolves.
        ObjectBuilder.RegisterType<global::UserIntegration.ServiceLayer.IEventsServices, global::UserIntegration.ServiceLayer.EventsServicesImpl>();
        ObjectBuilder.RegisterType<global::UserIntegration.DomainModel.RepositoryInterfaces.IEventsRepository, global::UserIntegration.DataAccess.Repositiories.EventsRepository>();
        // These are the read-only tree services that TreeAndApplicationTests reads units through.
        ObjectBuilder.RegisterType<global::HierarchyTree.DomainModel.IRepositories.IUnitTreeRepository, global::HierarchyTree.DataAccess.Repositories.UnitTreeRepository>();
        ObjectBuilder.RegisterType<global::HierarchyTree.ServiceLayer.Interfaces.IUnitTreeServices, global::HierarchyTree.ServiceLayer.Impl.UnitTreeServicesImpl>();
        ObjectBuilder.RegisterType<global::HierarchyTree.ServiceLayer.Interfaces.IPersonTreeServices, global::HierarchyTree.ServiceLayer.Impl.PersonTreeServicesImpl>();
        ObjectBuilder.RegisterType<global::HierarchyToApplicationIntegration.DomainModel.IRepositories.IApplicationRepository, global::HierarchyToApplicationIntegration.DataAccess.Repositories.ApplicationRepository>();
        ObjectBuilder.RegisterType<global::HierarchyToApplicationIntegration.DomainModel.IRepositories.IHierarchyRepository, global::HierarchyToApplicationIntegration.DataAccess.Repositories.HierarchyRepository>();
        ObjectBuilder.RegisterType<global::HierarchyToApplicationIntegration.DomainModel.IRepositories.IRelationRepository, global::HierarchyToApplicationIntegration.DataAccess.Repositories.RelationRepository>();
        ObjectBuilder.RegisterType<global::HierarchyToApplicationIntegration.ServiceLayer.Interfaces.IApplicationServices, global::HierarchyToApplicationIntegration.ServiceLayer.Impl.ApplicationServicesImpl>();
        // The integration module's generic service is registered as a closed type over its own
        // Unit, separate from the Hierarchy module's Unit above.
        ObjectBuilder.RegisterType<global::HierarchyToApplicationIntegration.ServiceLayer.Interfaces.IHierarchyServices<global::HierarchyToApplicationIntegration.DomainModel.Unit>,
          global::HierarchyToApplicationIntegration.ServiceLayer.Impl.HierarchyServicesImpl<global::HierarchyToApplicationIntegration.DomainModel.Unit>>();

      }
    }

    /// <summary>
    /// Opens a fresh connection on every call and returns the first column of the first row. It
    /// gives null when no row comes back and DBNull for a SQL NULL.
    /// </summary>
    public static object Scalar(string a_sql, params object[] a_params)
    {
      // Outside any ambient transaction a hosted service left on the thread: each statement commits at once.
      using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
      using (var connection = new NpgsqlConnection(CONNECTION_STRING))
      using (var command = new NpgsqlCommand(a_sql, connection))
      {
        // Parameters are named p0, p1 and so on in argument order, so the SQL refers to them as
        // @p0, @p1. Their database types follow the .NET values; for example, a Guid becomes uuid.
        for (var i = 0; i < a_params.Length; i++)
          command.Parameters.AddWithValue("p" + i, a_params[i]);
        connection.Open();
        // A text holding several statements separated by ';' runs them all, and the value comes
        // from the first result.
        return command.ExecuteScalar();
      }
    }

    /// <summary>
    /// Takes the same path as Scalar but drops the result, for statements that return no rows.
    /// </summary>
    public static void Execute(string a_sql, params object[] a_params) => Scalar(a_sql, a_params);

    /// <summary>
    /// CallerFilePath fills in this source file's path at compile time. The script is therefore
    /// found relative to the source tree, three folders up and then into Vip.DataAccess/sql, so the
    /// tests need the sources where they were built.
    /// </summary>
    private static string SchemaPath([CallerFilePath] string a_thisFile = null) =>
      Path.Combine(Path.GetDirectoryName(a_thisFile), "..", "..", "..", "Vip.DataAccess", "sql", "vip.sql");
  }
}
