// Stands in for ASP.NET's App_GlobalResources build, which Mono cannot run for this site (it compiles the resources
// with warnings as errors against every assembly under bin, and System.Threading.Tasks.Extensions there repeats a type
// of mscorlib): the site's global resources (Resources.VIP_Global) are embedded in this assembly and served from it.
using System.Globalization;
using System.Resources;
using System.Web.Compilation;

namespace UserIntegration.Web
{
	public class GlobalResourceProviderFactory : ResourceProviderFactory
	{
		public override IResourceProvider CreateGlobalResourceProvider(string a_classKey)
		{
			return new Provider(new ResourceManager(a_classKey.StartsWith("Resources.") ? a_classKey : "Resources." + a_classKey, typeof(GlobalResourceProviderFactory).Assembly));
		}

		/// <summary>The site's pages keep no local resources.</summary>
		public override IResourceProvider CreateLocalResourceProvider(string a_virtualPath) => null;

		private sealed class Provider : IResourceProvider
		{
			private readonly ResourceManager m_resources;

			public Provider(ResourceManager a_resources) => m_resources = a_resources;

			public object GetObject(string a_resourceKey, CultureInfo a_culture) => m_resources.GetObject(a_resourceKey, a_culture);

			public IResourceReader ResourceReader => new ResourceReader(m_resources.BaseName);
		}
	}
}
