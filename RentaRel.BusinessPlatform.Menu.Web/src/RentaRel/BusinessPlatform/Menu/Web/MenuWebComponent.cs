/*
 * Registers the menu web services with ObjectBuilder when the platform initializes this component.
 * These are the special-page rights and access checks, one shared BusinessPlatformMenu, and a
 * deserializer that turns stored menu content into MenuDefinition objects. TearDown does nothing.
 */
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Menu.Definitions;
using RentaRel.BusinessPlatform.Menu.Services;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.BusinessPlatform.Menu.Web.Public;
using RentaRel.BusinessPlatform.Menu.Web.Public.Implementation;
using RentaRel.VersionServer.Impl.Config;
using RentaRel.Framework;
using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.Menu.Web
{
	/// <summary>
	/// Registers menu web components
	/// </summary>
	[PlatformComponentMetadata(PlatformModule.MenuWeb, PlatformElementType.Web, ApplicationComponentSource.Core)]
	public sealed class MenuWebComponent : IApplicationComponent
	{
		#region IApplicationComponent

		public void Initialize()
		{
			ObjectBuilder.RegisterType<IRightsExternalService, SpecialPagesRightsExternalService>("SpecialPages", Scope.Singleton);
			ObjectBuilder.RegisterType<ISpecialPagesAccess, SpecialPagesAccess>();
			// One instance serves all requests; the per-user menu choice lives in the session, not
			// in the instance.
			ObjectBuilder.RegisterType<IBusinessPlatformMenu, BusinessPlatformMenu>(Scope.Singleton);
			// Stored content is read in full as text and parsed by MenuSerializer.
			ObjectBuilder.CurrentContainer.RegisterVersionServerContentDeserialization<MenuDefinition>((r, id) => MenuSerializer.Deserialize(r.ReadToEnd()));
		}

		public void TearDown()
		{
		}

		#endregion
	}
}
