/*
 * Sets up and tears down the web application and shapes every response. At startup it builds one
 * NHibernate session factory. It then registers that factory, the data-context plumbing, the
 * service-layer, repository and web-control types, and an AutoMapper configuration in
 * ObjectBuilder, and finally reports the environment node as OK. Just before each response's
 * headers are sent, it strips server headers, sets cache and Content-Security-Policy headers, and
 * adjusts cookies for handlers that use session state. Unhandled errors are logged and cleared,
 * then either redirected back with a session message or transferred to an error page. At shutdown
 * the node is marked stopping, expired sessions are deleted, environment configuration is torn
 * down and the node is marked stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using NHibernate;
using Account.ServiceLayer;
using Account.ServiceLayer.Interfaces;
using Account.ServiceLayer.Utils.CredentialsValidation;
using Application.ServiceLayer;
using Attribute.DataAccess.Repositories;
using Attribute.DomainModel.IRepositories;
using Attribute.ServiceLayer.Impl;
using Attribute.ServiceLayer.Interfaces;
using AutoMapper;
using DomainModelEvents;
using History.DataAccess.Repositories;
using History.DomainModel.IRepositories;
using History.ServiceLayer.Impl;
using History.ServiceLayer.Interface;
using Hierarchy.DataAccess;
using Hierarchy.DataAccess.Repositories;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using Hierarchy.ServiceLayer;
using Hierarchy.ServiceLayer.Impl;
using HierarchyToApplicationIntegration.DataAccess.Repositories;
using HierarchyToApplicationIntegration.DomainModel.IRepositories;
using HierarchyToApplicationIntegration.ServiceLayer.Impl;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;
using HierarchyTree.DataAccess.Repositories;
using HierarchyTree.DomainModel.IRepositories;
using HierarchyTree.ServiceLayer.Impl;
using HierarchyTree.ServiceLayer.Interfaces;
using ProfileToHierarchy.ServiceLayer.Impl;
using ProfileToHierarchy.ServiceLayer.Interfaces;
using Role.ServiceLayer.Impl;
using Role.ServiceLayer.Interfaces;
using UserIntegration.DataAccess.Repositiories;
using UserIntegration.DomainModel.RepositoryInterfaces;
using UserIntegration.ServiceLayer;
using UserIntegration.ServiceLayer.Impl;
using UserIntegration.ServiceLayer.Interface;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.Impl.Web;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider;
using RentaRel.Framework.Caching;
using RentaRel.Framework.Caching.WebCache;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.Framework.Data.Web;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.Log;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.Core.WebControls.Errors;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Navigation.QueryNavigator.StateManager;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.WebControls.Errors;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.MessageContainer;
using RentaRel.Framework.UserMessages.Web;
using IStateManager = RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IStateManager;
using RentaRel.Identity.Provider.WebControls.HierarchyModule;
using RentaRel.Identity.Provider.WebControls.Impl.Caches;
using RentaRel.Identity.Provider.WebControls.Utility;
using RentaRel.Identity.Provider.WebUI.Resources;
using IsolationLevel = System.Data.IsolationLevel;

namespace UserIntegration.Web
{
    /// <summary>
    /// ASP.NET may create several instances of this class, one per pipeline serving requests, but
    /// Application_Start runs only once per application domain, on the first instance. State set
    /// there on instance fields therefore exists only on that one instance.
    /// </summary>
    public class Global : HttpApplication
    {
        /// <summary>
        /// Assigned only in Application_Start, so it stays null on every other application
        /// instance. The same factory is also registered in ObjectBuilder, which does not depend on
        /// which instance handles a request.
        /// </summary>
        private ISessionFactory sf;
        
        public Global()
        {
            // Runs for every application instance before any of its event handlers. A
            // configuration failure is logged and rethrown, so the instance is never created
            // half-configured.
            InitializeConfigReplacer();
            InitializeComponent();
        }

        /// <summary>
        /// Registrations happen in a fixed order: the cache provider is set first, then the
        /// NHibernate configuration is built, and only then are the data-context manager and
        /// factory registered, since the factory captures that configuration.
        /// </summary>
        protected void Application_Start(Object sender, EventArgs e)
        {
            Logger.LogInfo("Application is starting");

            AppContext.SetSwitch("Switch.System.Security.Cryptography.Xml.UseInsecureHashAlgorithms", true);
            AppContext.SetSwitch("Switch.System.Security.Cryptography.Pkcs.UseInsecureHashAlgorithms", true);
            
            // The call is kept in its own method so that ValidationSettings is only resolved when
            // that method is compiled at call time. A runtime without the type then throws
            // TypeLoadException here, where it can be caught, instead of breaking
            // Application_Start as a whole.
            try
            {
                SetClassicValidation();
            }
            catch (TypeLoadException)
            {
                // Mono's System.Web has no ValidationSettings: its validators are never unobtrusive.
            }

            // Passes the method group rather than a repository object, so the cache gets its
            // repository by calling WebCacheRepositoryProvider.ProvideRepositoryInstance.
            ApplicationCache.SetCacheRepositoryProvider(WebCacheRepositoryProvider.ProvideRepositoryInstance);

            var config = new NHibernate.Cfg.Configuration();
            // With no arguments, Configure reads the hibernate-configuration settings from the
            // application's configuration.
            config.Configure();
            // Replaces the whole flush listener array, so FixedDefaultFlushEventListener becomes
            // the only flush listener. It must be set before BuildSessionFactory, which takes its
            // listeners from the configuration at that point.
            config.EventListeners.FlushEventListeners = new NHibernate.Event.IFlushEventListener[] { new FixedDefaultFlushEventListener() };

            // The same config object is also captured by the IDataContextFactory lambda registered
            // below, which passes it to NHibernateDataContextFactory.
            sf = config.BuildSessionFactory();

            ObjectBuilder.RegisterInstance(sf);

            DefaultObjectBuilder.RegisterType<ICertificateProvider, FakeCertificateProvider>();

            DefaultObjectBuilder.RegisterType<IMessageCodeContainerLoader, MessageCodeContainerLoaderWeb>();

            // Uses the key "Default", the same key the IDataContextFactory below is registered
            // under and constructed with. The composite combines the service-model and web data
            // context managers.
            ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<ServiceModelDataContextManager, WebDataContextManager>>("Default");
            // The lambda runs when the container resolves the factory, not at registration. It
            // receives the container as c but does not use it.
            ObjectBuilder.RegisterFactory<IDataContextFactory>("Default", (c) => new NHibernateDataContextFactory("Default", config));
            ObjectBuilder.RegisterType<IDataContextFactoryCache, StaticDataContextFactoryCache>();

            // The same manager type is registered twice, once under the name "AppSession" and once
            // without a name. Both the named and the default resolution of IUserSessionIdManager
            // therefore yield this type.
            ObjectBuilder.RegisterType<IUserSessionIdManager, RentaRel.Framework.Web.Navigation.QueryNavigator.UserSessionIdManager>("AppSession");
            ObjectBuilder.RegisterType<IUserSessionIdManager, RentaRel.Framework.Web.Navigation.QueryNavigator.UserSessionIdManager>();
            // IStateManager here is the alias declared in the usings, which points to the Web.Core
            // QueryNavigator interface and not the Web.Navigation one.
            ObjectBuilder.RegisterType<IStateManager, DatabaseStateManager>();

            ObjectBuilder.RegisterType<IEncodeManager, RentaRel.Identity.Provider.WebControls.Utility.MachineKeyUrlEncodeManager>();

            ObjectBuilder.RegisterType<IOnDuplicateActionProvider, LockFormAction>();
            ObjectBuilder.RegisterType<ILayoutManager, TableLayoutManager>();
            ObjectBuilder.RegisterType<IHelpDesignerDataProvider, HelpDesignerMsSqlDataProvider>();
            ObjectBuilder.RegisterType<IAjaxExceptionHandler, AjaxExceptionHandler>();
            ObjectBuilder.RegisterType<IJsExceptionHandler, JsExceptionHandler>();
            ObjectBuilder.RegisterType<ISettingRepository, SettingRepository>();

            // Registered as its own concrete type, so consumers resolve MenuItemsCache by its
            // class rather than through an interface.
            ObjectBuilder.RegisterType<MenuItemsCache, MenuItemsCache>();

            ObjectBuilder.RegisterType<IAuthorizationProvider, SimpleAuthorizationProviderWeb>();

            ObjectBuilder.RegisterType<CredentialsValidationFactory, CredentialsValidationFactory>();
            ObjectBuilder.RegisterType<IPasswordAuthenticationServiceLayer, PasswordAuthenticationServiceLayer>();
            ObjectBuilder.RegisterType<IUserAccountServiceLayer, Account.ServiceLayer.Impl.UserAccountServiceLayer>();
            // Several modules declare repository and service interfaces with the same short name.
            // Where the short name is ambiguous, the interface is written out with its namespace,
            // and each namespace gets its own implementation.
            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IUserAccountRepository, Vip.DataAccess.Repositores.UserAccountRepository>();

            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.ILoggingRepository, Vip.DataAccess.Repositores.LoggingRepository>();
            ObjectBuilder.RegisterType<Account.ServiceLayer.Interfaces.ILoggingServiceLayer, Account.ServiceLayer.Impl.LoggingServiceLayer>();

            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IApplicationRepository, Vip.DataAccess.Repositores.ApplicationRepository>();
            ObjectBuilder.RegisterType<IApplicationServiceLayer, ApplicationServiceLayer>();

            ObjectBuilder.RegisterType<Account.ServiceLayer.Interfaces.IPasswordHistoryServiceLayer, Account.ServiceLayer.Impl.PasswordHistoryServiceLayer>();
            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IPasswordHistoryRepository, Vip.DataAccess.Repositores.PasswordHistoryRepository>();

            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IAccountRepository, Vip.DataAccess.Repositores.AccountRepository>();

            ObjectBuilder.RegisterType<Account.ServiceLayer.Interfaces.ISystemAccountServiceLayer, Account.ServiceLayer.Impl.SystemAccountServiceLayer>();
            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.ISystemAccountRepository, Vip.DataAccess.Repositores.SystemAccountRepository>();

            ObjectBuilder.RegisterType<IHistoryService, HistoryService>();
            ObjectBuilder.RegisterType<IVersionService, VersionServiceImpl>();
            ObjectBuilder.RegisterType<IHistoryItemRepository, HistoryItemRepository>();
            ObjectBuilder.RegisterType<IVersionRepository, VersionRepository>();

            ObjectBuilder.RegisterType<IPresenter, WebPresenter>();

            ObjectBuilder.RegisterType<IRoleServices, RoleServices>();
            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IRoleRepository, Vip.DataAccess.Repositores.RoleRepository>();
            ObjectBuilder.RegisterType<Role.ServiceLayer.Interfaces.IProfileServices, ProfileServices>();
            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IProfileRepository, Vip.DataAccess.Repositores.ProfileRepository>();
            ObjectBuilder.RegisterType<IAppServices, AppServices>();
            ObjectBuilder.RegisterType<Role.ServiceLayer.Interfaces.IAccountServices, AccountServices>();
            // The unqualified IUnitRepository and the Vip IUnitRepository on the next line are
            // distinct interfaces, each mapped to a different UnitRepository.
            ObjectBuilder.RegisterType<IUnitRepository, Hierarchy.DataAccess.UnitRepository>();
            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IUnitRepository, Vip.DataAccess.Repositores.UnitRepository>();
            ObjectBuilder.RegisterType<IUnitTypeRepository, Hierarchy.DataAccess.UnitTypeRepository>();
            ObjectBuilder.RegisterType<IUnitHierarchyRepository, Hierarchy.DataAccess.Repositories.UnitHierarchyRepository>();
            ObjectBuilder.RegisterType<IPersonRepository, Hierarchy.DataAccess.PersonRepository>();
            ObjectBuilder.RegisterType<ProfileToHierarchy.ServiceLayer.Interfaces.IAccountServices, ProfileToHierarchy.ServiceLayer.Impl.AccountServicesImpl>();
            ObjectBuilder
                .RegisterType<HierarchyToApplicationIntegration.DomainModel
                .IRepositories
                .IProfileRepository, ProfileRepository>();
            ObjectBuilder.RegisterType<Vip.DomainModel.IRepositores.IProfile2UnitRepository, Vip.DataAccess.Repositores.Profile2UnitRepository>();
            ObjectBuilder.RegisterType<Hierarchy.DomainModel.IRepositories.IProfile2UnitRepository, Hierarchy.DataAccess.Profile2UnitRepository>();

            ObjectBuilder.RegisterType<IUnitServices, UnitServicesImpl>();
            ObjectBuilder.RegisterType<IUnitTypeServices, Hierarchy.ServiceLayer.UnitTypeServicesImpl>();
            ObjectBuilder.RegisterType<IPersonServices, PersonServicesImpl>();
            ObjectBuilder.RegisterType<ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices, ProfileToHierarchy.ServiceLayer.Impl.ProfileServicesImpl>();
            ObjectBuilder
                .RegisterType<
                    HierarchyToApplicationIntegration.ServiceLayer
                    .Interfaces.IProfileServices, HierarchyToApplicationIntegration.ServiceLayer.Impl.ProfileServicesImpl>();

            // Three separate IRelationRepository interfaces, from Hierarchy, HierarchyTree and
            // HierarchyToApplicationIntegration, each get their own RelationRepository.
            ObjectBuilder.RegisterType<Hierarchy.DomainModel.IRelationRepository, Hierarchy.DataAccess.RelationRepository>();
            ObjectBuilder.RegisterType<HierarchyTree.DomainModel.IRepositories.IRelationRepository, HierarchyTree.DataAccess.Repositories.RelationRepository>();
            ObjectBuilder
                .RegisterType
                <HierarchyToApplicationIntegration.DomainModel
                .IRepositories
                .IRelationRepository, HierarchyToApplicationIntegration.DataAccess.Repositories.RelationRepository>();
            ObjectBuilder.RegisterType<IPersonTreeServices, PersonTreeServicesImpl>();
            ObjectBuilder.RegisterType<IUnitTreeServices, UnitTreeServicesImpl>();
            ObjectBuilder.RegisterType<IUnitTreeRepository, UnitTreeRepository>();

            ObjectBuilder.RegisterType<IEventsServices, EventsServicesImpl>();
            ObjectBuilder.RegisterType<IEventsRepository, EventsRepository>();

            ObjectBuilder
                .RegisterType<Hierarchy.DomainModel.IHierarchyRepository, 
                    Hierarchy.DataAccess.Repositories.PersonHierarchyRepository>();

            ObjectBuilder
                .RegisterType<
                HierarchyToApplicationIntegration.DomainModel
                .IRepositories
                .IHierarchyRepository, HierarchyRepository>();

            ObjectBuilder
                .RegisterType
                <HierarchyToApplicationIntegration.DomainModel
                .IRepositories
                .IApplicationRepository, ApplicationRepository>();

            // One generic implementation is registered once per closed type. Only Person and Unit
            // are registered, so IHierarchyServices for any other type argument has no mapping
            // here.
            ObjectBuilder.RegisterType
                <HierarchyToApplicationIntegration.ServiceLayer.Interfaces
                .IHierarchyServices<HierarchyToApplicationIntegration.DomainModel.Person>,
                HierarchyToApplicationIntegration.ServiceLayer.Impl.HierarchyServicesImpl
                <HierarchyToApplicationIntegration.DomainModel.Person>>();
            ObjectBuilder.RegisterType
                <HierarchyToApplicationIntegration.ServiceLayer.Interfaces
                .IHierarchyServices<HierarchyToApplicationIntegration.DomainModel.Unit>,
                HierarchyToApplicationIntegration.ServiceLayer.Impl.HierarchyServicesImpl
                <HierarchyToApplicationIntegration.DomainModel.Unit>>();

            // The Hierarchy module uses a separate concrete class per entity type,
            // PersonHierarchyServicesImpl and UnitHierarchyServicesImpl, rather than one generic
            // implementation.
            ObjectBuilder
                .RegisterType<Hierarchy.ServiceLayer.IHierarchyServices
                <Hierarchy.DomainModel.Person>,
                Hierarchy.ServiceLayer.Impl.PersonHierarchyServicesImpl>();

            ObjectBuilder
                .RegisterType<
                Hierarchy.ServiceLayer.IHierarchyServices
                <Hierarchy.DomainModel.Unit>, 
                    Hierarchy.ServiceLayer.Impl.UnitHierarchyServicesImpl>();

            ObjectBuilder
                .RegisterType<Hierarchy.ServiceLayer.IUnitRelationServices,
                    Hierarchy.ServiceLayer.Impl.UnitRelationServicesImpl>();
            ObjectBuilder.RegisterType<
                Hierarchy.ServiceLayer.Interfaces.IPersonRelationServices, 
                    Hierarchy.ServiceLayer.Impl.PersonRelationServicesImpl>();

            ObjectBuilder
                .RegisterType<
                    HierarchyToApplicationIntegration.ServiceLayer
                    .Interfaces.IApplicationServices,
                    HierarchyToApplicationIntegration.ServiceLayer.Impl.ApplicationServicesImpl>();
            ObjectBuilder.RegisterType<Application.ServiceLayer.IApplicationServices, Application.ServiceLayer.ApplicationServicesImpl>();

            // Three IModuleMapper implementations are registered under the names "Account",
            // "Hierarchy" and "Attribute". Resolving by one of these names selects that module's
            // mapper.
            ObjectBuilder.RegisterType<IModuleMapper, Account.ServiceLayer.Versions.AccountMapper>("Account");
            ObjectBuilder.RegisterType<IModuleMapper, Hierarchy.ServiceLayer.Versions.HierarchyMapper>("Hierarchy");
            ObjectBuilder.RegisterType<IModuleMapper, Attribute.ServiceLayer.Versions.AttributeMapper>("Attribute");

            ObjectBuilder.RegisterType <IImportExportServices, Hierarchy.ServiceLayer.Impl.ImportExportServices>();

            //Attribute Module
            ObjectBuilder.RegisterType<IAttributeServices, AttributeServicesImpl>();
            ObjectBuilder.RegisterType<IAttributeConfigurationServices, AttributeConfigurationServicesImpl>();
            ObjectBuilder.RegisterType<IAttributeRepository, AttributeRepository>();
            ObjectBuilder.RegisterType<IAttributeTemplateRepository, AttributeTemplateRepository>();
            ObjectBuilder.RegisterType<IAttributesLayoutRepository, AttributesLayoutRepository>();
            ObjectBuilder.RegisterType<IAttributeConfigurationRepository, AttributeConfigurationRepository>();

            //UserIntegration feeds
            ObjectBuilder.RegisterType <IFeedService, UserIntegration.ServiceLayer.Impl.FeedServiceImpl>();

            //Events
            ObjectBuilder.RegisterFactory
                <IEventHandler>(c =>
                OperationContext.Current != null ? null : new DefaultUIEventHandler());

            // A single AutoMapper configuration maps local data-transfer types to the same-named
            // types in the claim provider's service references. Mappers created from it throw for
            // any pair not listed here.
            ObjectBuilder.RegisterInstance
            (new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<Role.ServiceLayer.RoleDT, RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference.RoleDT>();
                    cfg.CreateMap<UnitDT, RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.UnitDT>();
                    cfg.CreateMap<AddressDT, RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.AddressDT>();
                    cfg.CreateMap<UnitTypeDT, RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.UnitTypeDT>();
                    cfg.CreateMap<UserAccountDT, RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference.UserAccountDT>();
                    cfg.CreateMap<SystemAccountDT, RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.AccountServiceReference.SystemAccountDT>();
                }));
            // Reached only if every registration above succeeded. An exception earlier in
            // Application_Start leaves the node without the OK status.
            CommonNodeEnvSetup.SetStatusOk(EnvNode.Default);
        }

        protected void Session_Start(Object sender, EventArgs e)
        {
        }

	    protected void Application_BeginRequest(Object sender, EventArgs e)
	    {
		}
		
		/// <summary>
		/// Runs for each response just before its headers are written, the last point at which
		/// headers and cookies can still be changed.
		/// </summary>
		protected void Application_PreSendRequestHeaders(Object sender, EventArgs e)
	    {
		    RemoveResponseHeaders();
		    CustomCacheResponseHeaders();
		    Response.Headers.Add("Content-Security-Policy", "default-src 'self'; frame-ancestors 'none'; form-action 'self'; object-src 'none'; base-uri 'none'; script-src 'self' 'unsafe-inline' 'unsafe-eval'; style-src 'self' 'unsafe-inline'");

		    // Cookies are changed only when the handler uses session state, read-write or
		    // read-only. Responses from other handlers keep their cookies exactly as they were
		    // set.
		    if (Context.Handler is IRequiresSessionState || Context.Handler is IReadOnlySessionState)
		    {
			    for (int i = 0; i < Response.Cookies.Count; i++)
			    {
				    // Limits each cookie to the application's virtual path, for example "/App"
				    // instead of "/", so the browser sends it only for URLs under this
				    // application.
				    Response.Cookies[i].Path = HostingEnvironment.ApplicationVirtualPath;
				    Response.Cookies[i].HttpOnly = true;
				    // Kept in a separate method for the same reason as SetClassicValidation.
				    // MissingMemberException also covers MissingFieldException and
				    // MissingMethodException, which derive from it.
				    try
				    {
					    SetSameSiteStrict(Response.Cookies[i]);
				    }
				    catch (Exception exception) when (exception is TypeLoadException || exception is MissingMemberException)
				    {
					    // Mono's System.Web has no SameSite on cookies.
				    }
				    // Overwrites any Secure value set earlier. With Always, every cookie is
				    // Secure. With SameAsRequest, an "HTTPS" or "https" request gives Secure and
				    // an http request does not. Any other option leaves Secure false.
				    Response.Cookies[i].Secure = SessionHelper.CookieSecureOption == CookieSecureOption.Always 
				                                 || (SessionHelper.CookieSecureOption == CookieSecureOption.SameAsRequest 
				                                     && Request.Url.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase));
			    }
		    }
		}
		
		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
	    {
	    }

        /// <summary>
        /// Stores the exception application-wide under "LastException", a single slot shared by all
        /// users and replaced by the next error. It then logs and clears the error so ASP.NET does
        /// not render its own error page.
        /// </summary>
        protected void Application_Error(Object sender, EventArgs e)
        {
            Exception exc = Server.GetLastError();

            if (exc != null)
            {
                Application["LastException"] = exc;
                Logger.LogError("VIP.Unhandled", exc.Message, exc);
                Server.ClearError();

                // GetBaseException looks through wrapping exceptions, so a validation exception
                // wrapped in HttpUnhandledException still takes this branch.
                if (exc.GetBaseException() is HttpRequestValidationException)
                {
                    Session["ValidateRequestError"] = UserIntegrationWeb.NotAllowedContentEntranceOccured;
                    // A post is redirected to its own URL, any other request to its path without the
                    // query string, and the page shows the message stored in session. A request
                    // without session state would fail on the previous line.
                    Response.Redirect(Request.HttpMethod == "POST" ? Request.Url.ToString() : Request.Url.GetLeftPart(UriPartial.Path));
                }
                else
                {
                    // Server.Transfer runs the error page inside the same request, so the browser
                    // keeps the original URL. The stored Application["LastException"] remains
                    // available to that page.
                    Server.Transfer("~/Pages/Redirect/Error.aspx");
                }
            }
        }

        /// <summary>
        /// ASP.NET raises Session_End only for the in-process session state mode. With
        /// out-of-process modes this handler does not run and this per-session cleanup does not
        /// happen.
        /// </summary>
        protected void Session_End(Object sender, EventArgs e)
        {
            // Clears every entry the state manager holds for the user-session id that belongs to
            // this application instance's session.
            StateManagerFactory.Instance.ClearAll(UserSessionIdFactory.Instance.GetUserSessionId(this));
        }

        /// <summary>
        /// The stopped status is set only after both cleanup steps return. If either of them
        /// throws, the node stays in the stopping status.
        /// </summary>
        protected void Application_End(Object sender, EventArgs e)
        {
            CommonNodeEnvSetup.SetStatusStopping(EnvNode.Default, true);

            SessionHelper.DeleteExpiredSessions();
            EnvironmentConfigurationLifetimeManager.Instance.Teardown();
            CommonNodeEnvSetup.SetStatusStopped(EnvNode.Default, true);
        }

        /// <summary>
        /// Isolated so that a runtime whose HttpCookie lacks SameSite fails on this call, where the
        /// caller catches it, rather than when the caller is compiled.
        /// </summary>
        private static void SetSameSiteStrict(HttpCookie a_cookie)
        {
            a_cookie.SameSite = SameSiteMode.Strict;
        }

        /// <summary>
        /// With the mode set to None, WebForms validators emit their classic client script instead
        /// of relying on data attributes and a registered jQuery script mapping.
        /// </summary>
        private static void SetClassicValidation()
        {
            ValidationSettings.UnobtrusiveValidationMode = UnobtrusiveValidationMode.None;
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Called from the constructor, so environment configuration is initialized on every
        /// application instance, including the one that later runs Application_Start.
        /// </summary>
        private static void InitializeConfigReplacer()
        {
            try
            {
                EnvironmentConfigurationLifetimeManager.Instance.Initialize();
            }
            catch (Exception e)
            {
                // Braces are doubled so that, if the logger treats the message as a format string,
                // they stay literal. For example, "bad {key}" is passed as "bad {{key}}".
                Logger.LogFatal("Web", e.Message.Replace("{", "{{").Replace("}", "}}"), e);
                // A bare throw keeps the original stack trace and lets the failure propagate out
                // of the constructor.
                throw;
            }
        }
        
        /// <summary>
        /// Additional cache part of Security response headers.
        /// </summary>
        private void CustomCacheResponseHeaders()
        {
            // Contains matches the folder anywhere in the app-relative path and is case-sensitive.
            // "~/Css/site.css" matches, while "~/css/site.css" does not and gets the no-cache
            // branch.
            var isCacheableResource = new[] 
            { 
                "~/Script/", 
                "~/Css/",
                "~/App_Themes/",
            }.Any(HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.Contains);

            if (isCacheableResource)
            {
                // Cacheable period for static resources
                Response.Cache.AppendCacheExtension($"max-age={TimeSpan.FromDays(3).TotalSeconds}");
            }
            else
            {
                // Every other path is marked as not to be stored, and any cache must revalidate
                // it. The cache policy is set first, then the literal Cache-Control text is also
                // written directly to the headers.
                Response.Cache.SetValidUntilExpires(true);
                Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
                Response.Cache.SetNoStore();
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Cache.AppendCacheExtension("max-age=0");
	            Response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate, max-age=0";
            }
        }

        /// <summary>
        /// To remove server headers.
        /// </summary>
        private void RemoveResponseHeaders()
        {
            // Removing a header that is not present does nothing, so these calls make no
            // assumption about which headers the server added.
            Response.Headers.Remove("Server");
            Response.Headers.Remove("X-AspNet-Version");
            Response.Headers.Remove("X-Powered-By");
        }

        [Conditional("SECURITY_OFF")]
        private static void ChangePrincipal()
        {
            var identity = new GenericIdentity("security_off_user");
            var principal = new GenericPrincipal(identity, new[] { "VIP_ADM", "ADM", "VIP_READER" });
            HttpContext.Current.User = principal;
        }
    }
}
