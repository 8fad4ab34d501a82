/*
 * Runs a console demo that signs in a user with roles taken from the command line, builds the menu
 * pipeline from configuration and prints the menu as an indented tree. Main wires the serializer
 * and render constraint into the loader and hands the loader to the cache. It then asks the
 * loading strategy for the menu twice and reports whether the second call returned the same
 * instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using RentaRel.Framework.Menu;
using RentaRel.Framework.Menu.Integration;

namespace MenuExample
{
    /// <summary>
    /// Loads a menu through the loader, strategy, serializer, render constraint and cache named in
    /// MenuGroup/MenuSection and prints it. Usage: MenuExample.exe [menu file] [role,role]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] a_args)
        {
            // The signed-on user, with roles as claims (default: Users).
            string[] arrRoles = (a_args.Length > 1 ? a_args[1] : "Users").Split(',');
            // Each comma-separated role becomes one role claim; for example, "Admin,Users" gives
            // the claims Admin and Users.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(Array.ConvertAll(arrRoles, a_role => new Claim(ClaimTypes.Role, a_role)), "Example"));
            Console.WriteLine("Roles: {0}", string.Join(", ", AppInfoIntegration.GetUserRoles(null).Cast<string>()));

            var oSection = (MenuSection)ConfigurationManager.GetSection("MenuGroup/MenuSection");
            var oLoader = Create<IMenuLoader>(oSection.Loader);
            oLoader.Serializer = Create<IMenuSerializer>(oSection.Serializer);
            oLoader.RenderConstraint = Create<IMenuRenderConstraint>(oSection.RenderConstraint);
            var oCache = Create<IMenuCache>(oSection.Cache);
            // The cache receives the loader after the serializer and render constraint are set on
            // it.
            oCache.Loader = oLoader;
            var oStrategy = Create<IMenuLoadingStrategy>(oSection.LoadingStrategy);

            string strMenuFile = a_args.Length > 0 ? a_args[0] : null;
            Menu oMenu = oStrategy.LoadMenu(oCache, strMenuFile);
            Print(oMenu.Items, "");
            Console.WriteLine("Loaded again from cache: {0}", ReferenceEquals(oMenu, oStrategy.LoadMenu(oCache, strMenuFile)));
        }

        private static T Create<T>(MenuLogicElement a_element)
        {
            // Type.GetType with true throws when the configured Impl name cannot be resolved, the
            // cast throws if the type is not a T, and Activator needs a public parameterless
            // constructor.
            return (T)Activator.CreateInstance(Type.GetType(a_element.Impl, true));
        }

        private static void Print(Collection<IMenuItem> a_items, string a_indent)
        {
            foreach (IMenuItem oItem in a_items)
            {
                Console.WriteLine("{0}- {1}{2}", a_indent, oItem.Text, oItem.Tooltip == null ? "" : " (" + oItem.Tooltip + ")");
                // Recurses into child items, adding two spaces of indent per level.
                Print(oItem.Items, a_indent + "  ");
            }
        }
    }
}
