/*
 * Base for view-engine setup. It replaces all registered MVC engines with two configured engines:
 * first a precompiled engine over the framework assembly, then a regular one. MVC searches engines
 * in collection order, so precompiled framework views win over files with the same path. Both
 * engines skip area lookups and resolve views under ~/Features/{controller}. Overriding
 * ConfigureViewEngine changes the locations for both engines, because RegisterViewEngine applies
 * it to each one before adding it.
 */
using System;
using System.Web.Mvc;
using MvcCodeRouting;
using RentaRel.Framework.Mvc.Configs.Interfaces;
using RentaRel.Framework.Mvc.CustomViewEngines;

namespace RentaRel.Framework.Mvc.Configs
{
	public abstract class ViewEngineConfigBase<TConfig> : Registration<TConfig>
		where TConfig : Registration<TConfig> 
	{
		protected override void Register()
		{
			Register<IViewEngineConfig>("RegisterViewEngines");
		}

		protected virtual void RegisterViewEnginesBase()
		{
			ViewEngines.Engines.Clear();

			var framework = typeof(ViewEngineConfigBase<>).Assembly;

			RegisterViewEngine(() => new CustomViewEnginePrecompiled(framework));
			RegisterViewEngine(() => new CustomViewEngine());

			ViewEngines.Engines.EnableCodeRouting();
		}

		protected virtual void ConfigureViewEngine(VirtualPathProviderViewEngine viewEngine)
		{
			viewEngine.AreaViewLocationFormats = new string[0];
			viewEngine.AreaMasterLocationFormats = new string[0];
			viewEngine.AreaPartialViewLocationFormats = new string[0];

			// {1} is the controller and {0} the view name. For example, controller "Orders" and
			// view "Index" try "~/Features/Orders/Views/Index.cshtml" and then
			// "~/Features/Orders/Index.cshtml". Partial views also fall back to
			// "~/Views/Index.cshtml".
			viewEngine.ViewLocationFormats = new[] { "~/Features/{1}/Views/{0}.cshtml", "~/Features/{1}/{0}.cshtml" };
			viewEngine.MasterLocationFormats = new[] { "~/Features/{1}/Views/{0}.cshtml", "~/Features/{1}/{0}.cshtml" };
			viewEngine.PartialViewLocationFormats = new[] { "~/Features/{1}/Views/{0}.cshtml", "~/Features/{1}/{0}.cshtml", "~/Views/{0}.cshtml" };

			viewEngine.FileExtensions = new[] { "cshtml" };

		}

		protected void RegisterViewEngine<TEngine>(Func<TEngine> engineFactory) where TEngine : VirtualPathProviderViewEngine
		{
			var engine = engineFactory();
			ConfigureViewEngine(engine);
			ViewEngines.Engines.Add(engine);
		}
	}
}
