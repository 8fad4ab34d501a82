/*
 * Razor view engine; the parameterless constructor passes a null activator to RazorViewEngine.
 */
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.CustomViewEngines
{
    public class CustomViewEngine : RazorViewEngine {
        public CustomViewEngine() : this(null) { }

        public CustomViewEngine(IViewPageActivator viewPageActivator) : base(viewPageActivator) { }
    }
}
