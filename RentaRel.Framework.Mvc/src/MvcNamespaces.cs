/*
 * Exposes BaseRootController's namespace, plus a root-namespace list that only this assembly sets.
 */
using RentaRel.Framework.Mvc.Features;

namespace RentaRel.Framework.Mvc
{
    public static class MvcNamespaces
    {
        public static readonly string RootControllerNamespace = typeof(BaseRootController).Namespace;

        public static string[] RootNamespaces { get; internal set; }
    }
}
