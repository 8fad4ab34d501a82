/*
 * Runs before application start through WebActivatorEx to give this assembly's precompiled Razor
 * views priority.
 */
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using System.Web.UI;
using RentaRel.BusinessPlatform.Menu.Web;
using RazorGenerator.Mvc;
using WebActivatorEx;

[assembly: WebActivatorEx.PreApplicationStartMethod(typeof(RazorGeneratorMvcStart), "Start")]
namespace RentaRel.BusinessPlatform.Menu.Web
{
	public static class RazorGeneratorMvcStart 
	{
		public static void Start()
		{
			// Physical view files replace precompiled ones only when they are newer and the
			// request is local.
			var engine = new PrecompiledMvcEngine(typeof(RazorGeneratorMvcStart).Assembly)
			{
				UsePhysicalViewsIfNewer = HttpContext.Current != null && HttpContext.Current.Request.IsLocal 
			};
			// Inserting at index 0 makes these views take priority over engines registered
			// earlier.
			ViewEngines.Engines.Insert(0,engine);

			// StartPage lookups are done by WebPages. 
			VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);  
		}
	}
}
