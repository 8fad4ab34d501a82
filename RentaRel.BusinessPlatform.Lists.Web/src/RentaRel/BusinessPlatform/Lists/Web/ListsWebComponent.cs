/*
 * Sets up the lists web module when the application starts. Initialize lets the version server
 * turn stored content into list definitions, adds a named data context to the data settings and
 * binds its factory and manager under that name. It then maps each kind of filter definition to
 * the field class that renders it. TearDown undoes none of this.
 */
using Unity.Injection;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Data.Configuration;
using RentaRel.Framework.Data.Web;
using RentaRel.VersionServer.Impl.Config;

namespace RentaRel.BusinessPlatform.Lists.Web
{
  [PlatformComponentMetadata(PlatformModule.BusinessPlatform, PlatformElementType.WebComponent, ApplicationComponentSource.Unknown, PlatformModule.ListsServiceContract, PlatformModule.CommonWeb)]
  public sealed class ListsWebComponent : IApplicationComponent
  {
    public void Initialize()
    {
      // The stored content is read to the end and parsed as XML, and the version id passed with it
      // is not used.
      RentaRel.VersionServer.Impl.Config.ConfigurationExtensions.RegisterVersionServerContentDeserialization<RentaRel.BusinessPlatform.Lists.ControlDefinition.ListDefinition>(ObjectBuilder.CurrentContainer, (System.Func<System.IO.TextReader, RentaRel.VersionServer.VersionId, RentaRel.BusinessPlatform.Lists.ControlDefinition.ListDefinition>) ((r, id) => RentaRel.BusinessPlatform.Lists.ControlDefinition.ListDefinition.LoadFromXml(r.ReadToEnd())), new string[0]);

      // This context name is the key that the two registrations below use, so all three must stay
      // in step.
      DataContextSettings.GetSettings().Contexts.Add(new DataContextElement("LIST_CONTEXT_NAME", "CONNECT_STRING"));

      // Both the factory and the manager are singletons, so the container shares one instance of
      // each.
      ObjectBuilder.RegisterType<IDataContextFactory, ADODataContextFactory>("LIST_CONTEXT_NAME", Scope.Singleton, new InjectionMember[0]);

      ObjectBuilder.RegisterType<IDataContextManager, WebDataContextManager>("LIST_CONTEXT_NAME", Scope.Singleton, new InjectionMember[0]);

      // The filter each kind of filter definition builds.
      StandardFieldFactory.Register<TextFieldSpecificFlavour, TextField>();
      StandardFieldFactory.Register<DateFieldSpecificFlavour, DateField>();
      // The plain base flavour, not a specific one, maps to the boolean field.
      StandardFieldFactory.Register<StandardFieldFlavour, BoolField>();
      StandardFieldFactory.Register<PeselFieldSpecificFlavour, PeselField>();
      StandardFieldFactory.Register<NipFieldSpecificFlavour, NipField>();
      StandardFieldFactory.Register<RegonFieldSpecificFlavour, RegonField>();
      StandardFieldFactory.Register<ZipCodeFieldSpecificFlavour, ZipCodeField>();
      StandardFieldFactory.Register<SqlSelectableListFieldSpecificFlavour, SqlSelectableListField>();
      StandardFieldFactory.Register<SdmDicListFieldSpecificFlavour, SdmDicListField>();
      StandardFieldFactory.Register<SubQueryFieldSpecificFlavour, SubQueryListField>();
      StandardFieldFactory.Register<WrapperFieldSpecificFlavour, WrapperField>();
    }

    public void TearDown()
    {
    }
  }
}
