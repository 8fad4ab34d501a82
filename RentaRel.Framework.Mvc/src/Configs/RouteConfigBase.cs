/*
 * Registers routes with MvcCodeRouting: Register passes RouteTable.Routes to each discovered
 * RegisterRoutes method. RegisterRoutesBase ignores .axd handlers, maps HomeController at the
 * root, then maps BaseRootController and each entry of RootControllers. The namespaces of those
 * controllers are collected into MvcNamespaces.RootNamespaces, which InvalidRootContrllerException
 * lists in its message.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System.Web.Routing;
using MvcCodeRouting;
using RentaRel.Framework.Mvc.Configs.Interfaces;
using RentaRel.Framework.Mvc.Features;
using RentaRel.Framework.Mvc.Features.Home;

namespace RentaRel.Framework.Mvc.Configs
{
    public abstract class RouteConfigBase<TConfig> : Registration<TConfig>
        where TConfig : Registration<TConfig> {
        /// <summary>
        /// May return null; then only BaseRootController's namespace is recorded as a root
        /// namespace.
        /// </summary>
        public abstract RouteMapSettings[] RootControllers { get; }

        protected override void Register() {
            Register<IRouteConfig>("RegisterRoutes", RouteTable.Routes);
        }

        protected virtual void RegisterRoutesBase(RouteCollection routeCollection) {
            routeCollection.IgnoreRoute("{resource}.axd/{*pathInfo}");
#region Root controllers
            routeCollection.MapCodeRoutes(typeof(HomeController), new CodeRoutingSettings {
                RootOnly = true,
                RouteFormatter = RouteMapSettings.RouteFormatterFunc
            });
            RegisterRootControllers(routeCollection);
#endregion
        }

        private void RegisterRootControllers(RouteCollection routeCollection) {
            var baseRootControllerType = typeof(BaseRootController);
            routeCollection.MapCodeRoutes(baseRootControllerType, new CodeRoutingSettings {
                RouteFormatter = RouteMapSettings.RouteFormatterFunc
            });

            // A HashSet drops duplicates when several root controllers share one namespace.
            var namespaces = new System.Collections.Generic.HashSet<string>(new[] { baseRootControllerType.Namespace });
            if (RootControllers != null) {
                foreach (var x in RootControllers) {
                    routeCollection.MapCodeRoutes(x.ControllerType, new CodeRoutingSettings {
                        RootOnly = x.RootOnly,
                        RouteFormatter = x.RouteFormatter
                    });
                    namespaces.Add(x.ControllerType.Namespace);
                }
            }
            MvcNamespaces.RootNamespaces = namespaces.ToArray();
        }

        public class RouteMapSettings
        {
            public Type ControllerType { get; set; }
            public bool RootOnly { get; set; }

            /// <summary>
            /// Inserts a dash before each run of capitals, lowercases, then trims a leading dash.
            /// ChangePassword becomes change-password, while HTMLPage becomes htmlpage because
            /// HTMLP is a single run.
            /// </summary>
            public static string RouteFormatterFunc(RouteFormatterArgs args) {
                return Regex.Replace(args.OriginalSegment, "([A-Z]+)", "-$0", RegexOptions.Compiled)
                                        .ToLowerInvariant().TrimStart('-');
            }

            /// <summary>
            /// Each settings object uses the dash formatter unless a caller assigns another one.
            /// </summary>
            public Func<RouteFormatterArgs, string> RouteFormatter { get; set; } = RouteFormatterFunc;
        }
    }
}
