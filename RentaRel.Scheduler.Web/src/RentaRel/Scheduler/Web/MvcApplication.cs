/*
 * Runs the web application's start-up when the first request arrives. The base start-up runs
 * first, then the version of this web assembly is read. Next, dependency, language, route,
 * view-engine and filter configuration are registered in that order. Finally the configuration
 * files are checked and the default node is marked as OK.
 */
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.Mvc;
using RentaRel.Framework.Mvc.Configs;
using Env = RentaRel.Framework.Environment.Environment;

namespace RentaRel.Scheduler.Web
{
    public class MvcApplication : MvcApplicationBase
    {
        /// <summary>
        /// Application initialization (run first, on first request)
        /// </summary>
        public override void Application_Start(object sender, System.EventArgs e)
        {
            base.Application_Start(sender, e);

            Env.GetVersion(typeof(MvcApplication).Assembly);

            Registration<DependencyConfig>.Configure();
            Registration<LanguageConfig>.Configure();
            Registration<RouteConfig>.Configure();
            Registration<ViewEngineConfig>.Configure();
            Registration<FilterConfig>.Configure();

            // Check configuration files
            CheckConfigFiles();

            // Set general node status
            CommonNodeEnvSetup.SetStatusOk(EnvNode.Default, false);
        }
    }
}
