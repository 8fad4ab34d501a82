/*
 * Contract for a type that configures an OWIN pipeline through IAppBuilder.
 */
using Owin;

namespace RentaRel.Framework.Mvc.Configs
{
	public interface IAppConfiguration
	{
		void Configuration(IAppBuilder app);
	}
}
