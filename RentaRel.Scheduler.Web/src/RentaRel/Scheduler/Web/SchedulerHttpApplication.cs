/*
 * Sends a Content-Security-Policy header that limits resources to the site's own origin and blocks
 * framing, form targets, plugin objects and base tags, while allowing inline styles.
 */
using RentaRel.Framework.Mvc;

namespace RentaRel.Scheduler.Web
{
    public class SchedulerHttpApplication : ProjectSpecifiedHttpApplication, IProjectSpecifiedHttpApplication
    {
        public override void CustomCspResponseHeaders()
        {
            CurrentHttpApplication.Response.Headers.Add("Content-Security-Policy",
                "default-src 'self'; frame-ancestors 'none'; form-action 'none'; object-src 'none'; base-uri 'none'; " +
                "script-src 'self'; " +
                "style-src 'self' " +
                "'unsafe-inline'");
        }
    }

}
