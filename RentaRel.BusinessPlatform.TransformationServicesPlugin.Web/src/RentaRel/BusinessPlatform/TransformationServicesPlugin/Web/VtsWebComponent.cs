/*
 * Registers VTS services when the platform initializes the component. These are a schema map
 * extension, a dictionary loader factory and a named loader, a business-parameters custom code
 * factory, and a version server whose handler is attached to the composite file resolver. It then
 * clears the runtime requirement flag and constructs a VDS block.
 */
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Web;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using VTS2.Profiles.VDS;
using VTS2.Profiles.VDS.Blocks;
using VTS2.Base.Data.Dictionaries;
using VTS2.Base.Expression.CustomCode;
using VTS2.Base.Utilities;
using VTS2.Core.Remote;
using VTS2.Profiles.VBP.Data.Map;
using VTS2.Base.Data.Map;
using VTS2.Profiles.VersionServer.Common;
using RentaRel.BusinessPlatform.Common;
using BaseLib;
using Unity;


namespace RentaRel.BusinessPlatform.TransformationServicesPlugin.Web;

[PlatformComponentMetadata(PlatformModule.Vts, PlatformElementType.WebComponent, ApplicationComponentSource.Blob)]
public class VtsWebComponent : IApplicationComponent
{
    private const string QuavazoDictionaryLoader = "QuavazoDictionaryLoader";

    /// <summary>
    /// Called by the framework - wire up IoC here
    /// </summary>
    public void Initialize()
    {
        // The extension is added only if none of its type is already present.
        ArrayUtils.AddIfTypeNotExists(SchemaMapInPlace.GlobalExtensions, new EdmxQuerySmipExtensionFactory());

        ObjectBuilder.RegisterType<IDictionaryLoaderFactory, QuavazoDictionaryLoaderFactory>();

        // Each resolve asks the currently registered IDictionaryLoaderFactory to create the
        // loader.
        ObjectBuilder.RegisterFactory<IDictionaryLoader>(QuavazoDictionaryLoader,
            c => c.Resolve<IDictionaryLoaderFactory>().Create());

        // Every resolve returns the same shared instance.
        ObjectBuilder.RegisterFactory<ICustomCodeFactory>("BusinessParams", _ => BusinessParametersCCBase.I);

        VtsVersionServerBase.Instance = new VtsVersionServer();
        App.I.CompositeFileResolver.Handlers.Handlers += VtsVersionServerBase.Instance.VSAmITheHandler;

        LoadVdsPlugin();
    }

    private static void LoadVdsPlugin()
    {
        VTS2.Base.App.RequireRT = false;
        // The instance is discarded; the call only constructs the block type.
        new CreateDocumentBlock().ToString();
    }


    /// <summary>
    /// Nothing is undone, so the registrations made in Initialize remain in place.
    /// </summary>
    public void TearDown()
    {
    }

}
