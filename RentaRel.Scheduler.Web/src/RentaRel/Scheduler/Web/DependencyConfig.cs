/*
 * Registers this site's dependencies by handing the whole job to the shared base registration.
 */
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.Configs.Interfaces;

namespace RentaRel.Scheduler.Web
{
    public class DependencyConfig : DependencyConfigBase<DependencyConfig>, IDependecyConfig
    {
        public void RegisterDependencies()
        {
            RegisterDependenciesBase();
        }
    }
}
