/*
 * Builds a zip package of tracking data for a workflow instance and its related instances, and
 * offers it as a download. IsAllowed works out the instance id and stores it in
 * m_workflowInstance, which ExecuteAction relies on, so IsAllowed must run first. ExecuteAction
 * opens one process data provider for each related instance, collects that provider's items
 * through a subscription into a list for that instance, and blocks until the provider's sequence
 * ends. Every subscription and provider is disposed before the package is built, and the package
 * is then stored in session for a delayed client redirect.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
   using Lists.ActionData;
   using System;
   using System.Collections.Generic;
   using System.Reactive.Linq;
   using System.Text;
   using Web.ActionResults;
   using Lists.Export;
   using BusinessPlatform.Workflow.Activities.Services;
   using BusinessPlatform.Workflow.Services.Monitor;
   using BusinessPlatform.Workflow.Services.Monitor.Data;
   using BusinessPlatform.Workflow.Services.Monitor.Impl;
   using BusinessPlatform.Workflow.Services.Monitor.Providers;
   using BusinessPlatform.Workflow.Services.Monitor.Providers.Context;
   using Common.DynamicValues;
   using Common.Web;
   using Framework.Mvc.Security;
   using Framework.UserMessages;
   using VersionServer;
   using Context = ExecutionContext.ListExecutionContext;
   using Resource = BusinessPlatform.Application.Contracts.Localization;

   public class ExportWorkflowTrackingAction : ListAction<ExportWorkflowTrackingActionData>
   {
      private readonly IWorkflowInstanceInformation m_workflowInstanceInformation;
      private readonly IWorkflowProcessMonitorService m_processMonitorService;
      /// <summary>
      /// Collected items for each workflow instance id; OnNext fills these lists, and they are read
      /// when the export package is built.
      /// </summary>
      private Dictionary<Guid, IList<IProcessDataItem>> m_processDataPackagesItems;
      /// <summary>
      /// Subscriptions and providers for each instance, kept so that Clean can dispose them.
      /// </summary>
      private Dictionary<Guid, IDisposable> m_subscriptions;
      private Dictionary<Guid, IDisposable> m_providers;
      private Guid m_workflowInstance;

      public ExportWorkflowTrackingAction( IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowProcessMonitorService a_processMonitorService )
      {
         m_workflowInstanceInformation = a_workflowInstanceInformation;
         m_processMonitorService = a_processMonitorService;
      }

      protected override bool IsAllowed()
      {
         // An element id that already parses as a GUID is used as the workflow instance id
         // directly; otherwise the instance is looked up from the element id and the data
         // structure.
         if( Guid.TryParse( Convert.ToString( this.Context.ElementId ), out m_workflowInstance ) )
            return true;

         var id = GetId( this.Context.ElementId );
         var dataStructureId = this.Data.DataStructure.GetValue( this );
         Guid? workflowInstance;
         // Without a version, the lookup uses only the id and the data structure; with one, the
         // version is passed in as well.
         if( this.Data.Version.IsNullOrEmptyOrDefault() )
         {
            workflowInstance = m_workflowInstanceInformation.GetWorflowInstanceId( id, dataStructureId );
         }
         else
         {
            var version = this.Data.Version.GetValue( this );
            workflowInstance = m_workflowInstanceInformation.GetWorflowInstanceId( version, id, dataStructureId );
         }

         if( workflowInstance.HasValue )
         {
            m_workflowInstance = workflowInstance.Value;
            return true;
         }

         UserMessage.ShowWarning( Resource.NoActivatedWorkflowForGivenData, string.Empty );
         return false;
      }

      protected override void ExecuteAction()
      {
         m_processDataPackagesItems = new Dictionary<Guid, IList<IProcessDataItem>>();
         m_subscriptions = new Dictionary<Guid, IDisposable>();
         m_providers = new Dictionary<Guid, IDisposable>();

         // An empty level setting becomes null, and the same value is passed twice, both to the
         // instance query and to the package builder.
         var level = !this.Data.Level.IsNullOrEmpty()
            ? this.Data.Level.GetValue( this )
            : default( int? );

         var context = new ProcessDataProviderExportContext( m_workflowInstance );
         try
         {
            var relatedInstances = m_processMonitorService.GetRelatedInstances( m_workflowInstance, level, level );

            foreach( var instanceId in relatedInstances )
            {
               m_processDataPackagesItems.Add( instanceId, new List<IProcessDataItem>() );
               var processDataProvider = ProcessDataProviderExportContext.CreateProcessDataProvider( instanceId, null, null );
               m_providers.Add( instanceId, processDataProvider );
               // The instance id captured in the lambda sends each item into that instance's own
               // list.
               var processDataSubscription = processDataProvider.ObservablePackage.Subscribe( item => this.OnNext( item, instanceId ), this.OnError );
               m_subscriptions.Add( instanceId, processDataSubscription );
               processDataProvider.RunProviders();
               // Wait blocks until the provider's sequence ends, so instances are read one after
               // another rather than at the same time.
               processDataProvider.ObservablePackage.Wait();
            }
         }
         finally
         {
            // Disposal happens even when collection throws; the package is then built from
            // whatever items were gathered.
            Clean();
         }

         var exportData = ExportTrackingHelper.CreateExportPackage( context, m_processDataPackagesItems, level, level, null, null );
         var fileName = ExportTrackingHelper.GetPackageFileName( context );
         // The zip content is kept in session under the package file name, which is also the last
         // segment of the download URL.
         this.Context.CurrentPage.Session[fileName] = new FileDetails( exportData, fileName, "application/zip", Encoding.UTF8 );
         var reportUrl = this.Context.CurrentPage.ResolveUrl( "~/SessionFileDownload/" + fileName );

         //Opóźnione wywołanie JS do otwarcia okna pobierania pliku.
         var javaScript = "setTimeout(function(){location.href='" + UrlEncryptor.EncryptUrl( reportUrl ) + "';},500);";
         ClientScriptProxy.Current.RegisterClientScriptBlock( this.Context.CurrentPage, this.Context.CurrentPage.GetType(), "DownloadWorkflowTrackingFile", javaScript, true );
      }

      private void OnNext( IProcessDataItem a_packageItem, Guid a_workflowInstanceId )
      {
         m_processDataPackagesItems[a_workflowInstanceId].Add( a_packageItem );
      }

      private void OnError( Exception a_error )
      {
         // An error in one provider's sequence disposes every subscription and provider opened so
         // far; Clean empties the dictionaries, so the later call from the finally block finds
         // nothing left to dispose.
         Clean();
      }

      private void Clean()
      {
         foreach( var pair in m_subscriptions )
            pair.Value.Dispose();

         m_subscriptions.Clear();

         foreach( var pair in m_providers )
            pair.Value.Dispose();

         m_providers.Clear();
      }
   }
}
