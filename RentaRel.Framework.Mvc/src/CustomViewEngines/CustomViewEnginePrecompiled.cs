/*
 * Serves views precompiled into the given assembly, preferring them over physical files, and
 * registers itself as the WebPages virtual path factory.
 */
using System.Reflection;
using System.Web.WebPages;
using RazorGenerator.Mvc;

namespace RentaRel.Framework.Mvc.CustomViewEngines
{
    public class CustomViewEnginePrecompiled : PrecompiledMvcEngine
    {
        public CustomViewEnginePrecompiled(Assembly assembly) : base(assembly) {
            PreemptPhysicalFiles = true;
            VirtualPathFactoryManager.RegisterVirtualPathFactory(this);
        }
    }
}
