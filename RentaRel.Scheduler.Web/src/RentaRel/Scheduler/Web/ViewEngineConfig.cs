/*
 * Registers view engines for this application by delegating all of the work to the framework base
 * class.
 */
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.Configs.Interfaces;

namespace RentaRel.Scheduler.Web
{
    public class ViewEngineConfig: ViewEngineConfigBase<ViewEngineConfig>
        , IViewEngineConfig
    {
        public void RegisterViewEngines()
        {
            RegisterViewEnginesBase();
        }

    }
}
