/*
 * OWIN start-up for the scheduler. Authentication is set up first, then plugin classes found in
 * the application's assembly add their own configuration. When the security configuration asks for
 * it, diagnostics check that every controller action has request-method, rights and anti-forgery
 * attributes. A failed check throws SecurityException and stops start-up.
 */
using MvcCodeRouting;
using Owin;
using System;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Web.Compilation;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc;
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Resources;
using RentaRel.Scheduler.Web.Diagnostics.Security;

namespace RentaRel.Scheduler.Web
{
    public partial class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            ConfigureAuth(app);

            ConfigurePlugins(app);

            if (SecurityMvcWebConfigurationSection.Current.RunDiagnosticsMethods)
            {
                RunDiagnosticMethods();

                Logger.LogDebug(Lang.ExecutingApplicationDiagnosticTestsSecurityMvcWebConfigurationSectionRunDiagnosticsMethodsHasCompletedSuccessfully);
            }

        }

        /// <summary>
        /// Each failing check that returns a non-empty list adds a section to the message. A
        /// failing check with an empty list adds nothing, and any text at all makes start-up throw.
        /// </summary>
        private static void RunDiagnosticMethods()
        {
            string message = null;

            if (!ControlerActionsDiagnostics.AllControllerActionsHaveRequestMethodAttribute(out string actionsRequestMethod))
            {
                // The first section is assigned and the later ones are appended. Appending to a
                // null string in C# treats it as empty, so any check can be the first to add text.
                message = !string.IsNullOrEmpty(actionsRequestMethod) ? $"\nWykryto brak atrybutów określających metode http wykonania akcji:\n{actionsRequestMethod}\n" : string.Empty;
            }

            if (!ControlerActionsDiagnostics.AllControllerActionsHaveRightsAttribute(out string actionsRight))
            {
                message += !string.IsNullOrEmpty(actionsRight) ? $"\nWykryto brak atrybutów określających uprawnienia dla akcji:\n{actionsRight}\n" : string.Empty;
            }

            if (!ControlerActionsDiagnostics.AllControllerActionsHaveValidateAntiForgeryTokenAttribute(out string actionsAntiFogeryToken))
            {
                message += !string.IsNullOrEmpty(actionsAntiFogeryToken) ? $"\nWykryto brak atrybutów określających użycie tokenu walidacyjnego dla akcji:\n{actionsAntiFogeryToken}" : string.Empty;
            }

            if (!string.IsNullOrEmpty(message))
            {
                throw new SecurityException(message);
            }
        }

        private static void ConfigurePlugins(IAppBuilder app)
        {
            // The global.asax type derives from the application class, so its base type's assembly
            // is the web application's own assembly.
            Assembly parentAssemby = BuildManager.GetGlobalAsaxType().BaseType?.Assembly;

            // Plugins are scanned only when that assembly's name equals this namespace,
            // RentaRel.Scheduler.Web. Each class implementing IAppConfiguration is then created
            // with its parameterless constructor and configures the app, in GetTypes order.
            if (parentAssemby?.GetName().Name == (typeof(Startup).Namespace ?? ""))
            {
                foreach (Type type in parentAssemby.GetTypes().Where(x => x.IsClass && typeof(IAppConfiguration).IsAssignableFrom(x)).ToList())
                {
                    ((IAppConfiguration)Activator.CreateInstance(type)).Configuration(app);
                }
            }
        }
    }
}
