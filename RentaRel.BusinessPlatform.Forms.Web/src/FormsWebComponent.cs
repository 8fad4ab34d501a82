/*
 * Sets up the forms web module by registering its services with ObjectBuilder and by clearing
 * temporary file data at start and at shutdown. Initialize first runs the base setup and then
 * registers application-wide services. It adds a named data context for temp file data, together
 * with a factory and manager keyed by that name. It also hooks the database context provider so
 * the form cache is dropped whenever that provider initializes. Temp file data is cleared in the
 * cancellation-token Initialize and again in TearDown, each time inside a continued
 * SimpleDataContextManager scope.
 */
using System.Threading;
using RentaRel.archITekt.Core;
using RentaRel.archITekt.Core.Modules;
using RentaRel.BusinessPlatform.Common.Web.UserSettings;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Core.Search;
using RentaRel.BusinessPlatform.DataModule.Context;
using RentaRel.BusinessPlatform.DataModule.Mapping;
using RentaRel.BusinessPlatform.DictionaryProvider.Providers;
using RentaRel.BusinessPlatform.Forms.FormulaManager;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Contracts.Implementation;
using RentaRel.BusinessPlatform.Forms.Web.Helpers;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Data.Configuration;
using RentaRel.Framework.Data.Web;

namespace RentaRel.BusinessPlatform.Forms.Web
{
    [PlatformComponentMetadata(PlatformModule.FormsWeb,
                               PlatformElementType.ApplicationComponent,
                               ApplicationComponentSource.ClassfileInAssembly,
                               PlatformModule.Controls, 
                               PlatformModule.DataAccess,
                               PlatformModule.Dictionaries
                               )]
    public sealed class FormsWebComponent : FormsBaseComponent, IApplicationComponentAsync
    {
        public override void Initialize()
        {
            base.Initialize();
            ObjectBuilder.RegisterType<UserSettings, UserSettings>(Scope.ApplicationInstance);
            ObjectBuilder.RegisterType<IFormMessagePresenter, SimpleFormMessagePresenter>(Scope.ApplicationInstance);
            ObjectBuilder.RegisterType<IFormRights, FormRights>(Scope.ApplicationInstance);
            // The context "TEMP_FILE_DATA_CONTEXT" uses the connection string named
            // "CONNECT_STRING". The two registrations that follow are keyed by the same context
            // name, so they resolve for this context.
            DataContextSettings.GetSettings().Contexts.Add(new DataContextElement("TEMP_FILE_DATA_CONTEXT", "CONNECT_STRING"));
            ObjectBuilder.RegisterType<IDataContextFactory, ADODataContextFactory>("TEMP_FILE_DATA_CONTEXT", Scope.PerLayerDependency);
            ObjectBuilder.RegisterType<IDataContextManager, CompositeDataContextManager<WebDataContextManager, SimpleDataContextManager>>("TEMP_FILE_DATA_CONTEXT", Scope.PerLayerDependency);
            ObjectBuilder.RegisterType<TempFile,TempFile>(Scope.ApplicationInstance);
            ObjectBuilder.RegisterType<IDataModificationHandler, DataModificationHandler>(Scope.ApplicationInstance);
            ObjectBuilder.RegisterType<IMainFormHelper,MainFormHelper>(Scope.ApplicationInstance);
            // Whenever the runtime provider begins initializing, cached forms are cleared, so
            // forms are not reused across a reinitialized database context.
            ObjectBuilder.GetInstance<IDbContextRuntimeProvider>().Initializing += DbContextRtProviderOnInitializing;
        }

        private void DbContextRtProviderOnInitializing(object a_sender, System.EventArgs a_e)
        {
            FormViewer.ClearFormsCache();
        }


        /// <summary>
        /// Temp files are cleared before the base teardown runs, inside a continued data context
        /// scope.
        /// </summary>
        public override void TearDown()
        {
            using (SimpleDataContextManager.ContinueScoped())
            {
                ObjectBuilder.GetInstance<TempFile>().ClearAll();
            }
            base.TearDown();
        }

        /// <summary>
        /// Clears every stored temp file at startup under the same scoped data context that
        /// TearDown uses.
        /// </summary>
        public void Initialize(CancellationToken a_cancellationToken)
        {
            var tempFile = ObjectBuilder.GetInstance<TempFile>();
            using (SimpleDataContextManager.ContinueScoped())
            {
                tempFile.ClearAll();
            }
        }
        
    }
}
