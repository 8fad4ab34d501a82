/*
 * Registers dependencies at startup: Register hands the name RegisterDependencies to the shared
 * discovery in Registration, and subclasses call RegisterDependenciesBase to add the framework's
 * own services. It requires the SecurityConfig section. When EnableBusinessLimitsFilter is set, it
 * puts the business-limit services for WCF into ObjectBuilder as singletons.
 */
using System.Configuration;
using RentaRel.Framework.Mvc.Configs.Interfaces;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Filters.BusinessLimits;

namespace RentaRel.Framework.Mvc.Configs
{
    public class DependencyConfigBase<TConfig> : Registration<TConfig>
        where TConfig : Registration<TConfig> {
        protected override void Register() {
            // The null binds as the params array itself, so each discovered RegisterDependencies
            // method is invoked with no arguments.
            Register<IDependecyConfig>("RegisterDependencies", null);
        }

        protected virtual void RegisterDependenciesBase() {
            if (SecurityMvcWebConfigurationSection.Current == null) {
                throw new ConfigurationErrorsException("SecurityConfig is missing in application configuration");
            }

            if (SecurityMvcWebConfigurationSection.Current.EnableBusinessLimitsFilter) {
                RegisterBusinessLimitsForWcf();
            }
        }

        private void RegisterBusinessLimitsForWcf() {
            ObjectBuilder.RegisterInstance<IBusinessOperationsLimitProvider>(new MdBusinessOperationsLimitProvider("WcfBusinessOperationsLimit"), Scope.Singleton);
            ObjectBuilder.RegisterType<IBusinessOperationsStore, MemoryBusinessOperationsStore>(Scope.Singleton);
            ObjectBuilder.RegisterType<IBusinessOperationUserIdProvider, HttpContextCurrentUser>(Scope.Singleton);
            ObjectBuilder.RegisterType<IBusinessOperationAudit, EmptyBusinessOperationAudit>(Scope.Singleton);
            // The factory resolves the store, user provider and audit registered just above, so
            // those registrations must stay before it.
            ObjectBuilder.RegisterFactory<BusinessLimitMessageInspector>(c => new BusinessLimitMessageInspector(
                ObjectBuilder.GetInstance<IBusinessOperationsStore>(),
                ObjectBuilder.GetInstance<IBusinessOperationUserIdProvider>(),
                ObjectBuilder.GetInstance<IBusinessOperationAudit>()), Scope.Singleton);
        }
    }
}
