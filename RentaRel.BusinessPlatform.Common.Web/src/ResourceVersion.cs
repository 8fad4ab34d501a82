using System;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using System.Web.Compilation;

namespace RentaRel.BusinessPlatform.Common.Web
{
	public static class ResourceVersion
	{
		private static string Sm_assemblyVersion;

		/// <summary>
		/// Uses the assembly of the Global.asax type's base class and falls back to the literal
		/// when BaseType is null.
		/// </summary>
		public static readonly string ModuleName = BuildManager.GetGlobalAsaxType().BaseType?.Assembly.GetName().Name ?? "VBP_WebUI";

		public static string AssemblyVersion
		{
			get
			{
				if (String.IsNullOrEmpty(Sm_assemblyVersion))
				{
					Sm_assemblyVersion = InitializeAssembyVersion();
				}
				return Sm_assemblyVersion;
			}
		}

		private static string GetAssemblyVersionText(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			FileVersionInfo lVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
			return lVersionInfo.ProductMajorPart + @"." + lVersionInfo.ProductMinorPart + @"." + lVersionInfo.ProductBuildPart;
		}

		private static string InitializeAssembyVersion()
		{
			return HttpUtility.UrlEncode(GetAssemblyVersionText(typeof(ResourceVersion).Assembly));
		}
	}
}
