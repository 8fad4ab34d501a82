/*
 * Resolves the workflow instance behind the current form or navigation control, gathers tracking
 * data for it and its related instances, packs the data into a zip file and starts a browser
 * download. IsAllowed stores the instance id in m_workflowInstance, and ExecuteAction reads it, so
 * IsAllowed must succeed first. ExecuteAction creates one process data provider for each related
 * instance and subscribes to its observable package, so OnNext appends items to that instance's
 * list. It then runs the provider and waits for the package to finish. Clean disposes every
 * subscription and provider after the loop or on error, and the collected items then go to the
 * export helper.
 */
namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Linq;
    using System.Text;
    using System.Web.UI;
    using Common.ActionFramework;
    using Common.DynamicValues;
    using Common.Web;
    using Common.Web.ActionFramework;
    using Forms.ActionData;
    using Lists.Export;
    using Framework.Mvc.Security;
    using BusinessPlatform.Workflow.Activities.Services;
    using BusinessPlatform.Workflow.Services.Monitor;
    using BusinessPlatform.Workflow.Services.Monitor.Data;
    using BusinessPlatform.Workflow.Services.Monitor.Impl;
    using BusinessPlatform.Workflow.Services.Monitor.Providers;
    using BusinessPlatform.Workflow.Services.Monitor.Providers.Context;
    using Navigation.Interfaces.Controls;
    using Framework.UserMessages;
    using Localization = Application.Contracts.Localization;


    public class ExportWorkflowTrackingAction : FormAction<ExportWorkflowTrackingActionData>
    {
        private readonly IWorkflowInstanceInformation m_workflowInstanceInformation;
        private readonly IWorkflowProcessMonitorService m_processMonitorService;
        /// <summary>
        /// Items collected for each related instance. OnNext fills these lists, and they are read
        /// when the package is built. The dictionary is recreated on each ExecuteAction.
        /// </summary>
        private Dictionary<Guid, IList<IProcessDataItem>> m_processDataPackagesItems;
        /// <summary>
        /// Subscriptions and providers are kept by instance id so Clean can dispose them whether
        /// the loop finishes or fails.
        /// </summary>
        private Dictionary<Guid, IDisposable> m_subscriptions;
        private Dictionary<Guid, IDisposable> m_providers;
        /// <summary>
        /// Set only by IsAllowed.
        /// </summary>
        private Guid m_workflowInstance;

        public ExportWorkflowTrackingAction(IWorkflowInstanceInformation a_workflowInstanceInformation, IWorkflowProcessMonitorService a_processMonitorService)
        {
            m_workflowInstanceInformation = a_workflowInstanceInformation;
            m_processMonitorService = a_processMonitorService;
        }

        protected override bool IsAllowed()
        {
            // A workflow navigation control that already shows an instance gives its id directly,
            // and the data source lookup is skipped.
            var work = Context.NavigationControl as IWorkflowNavigationControl;
            var instanceId = work?.DisplayInfo?.InstanceId;
            if (instanceId != null)
            {
                m_workflowInstance = instanceId.Value;
                return true;
            }

            // Otherwise the id is looked up from the form's data source value and the element id.
            // A form with no data source is reported as not being on a workflow.
            if (DynamicValue.IsNullOrEmptyOrDefault(Context.Form.DataSource) == false)
            {
                var elementId = GetId(Context.ElementId);

                var version = Context.Form.DataSource.GetValue(this);
                // With no Version configured, only the element id and data source value are used.
                // With a Version, its evaluated value is passed first.
                if (DynamicValue.IsNullOrEmptyOrDefault(Data.Version))
                {
                    instanceId = m_workflowInstanceInformation.GetWorflowInstanceId(elementId, version);
                }
                else
                {
                    var formVersion = Data.Version.GetValue(this);
                    instanceId = m_workflowInstanceInformation.GetWorflowInstanceId(formVersion, elementId, version);
                }

                if (instanceId != null)
                {
                    m_workflowInstance = instanceId.Value;
                    return true;
                }

                UserMessage.ShowWarning(Localization.NoActivatedWorkflowForGivenData);
                return false;
            }

            UserMessage.ShowWarning(Localization.FailedToPerformTheFormIsNotOnTheWorkflow);
            return false;
        }

        protected override void ExecuteAction()
        {
            m_processDataPackagesItems = new Dictionary<Guid, IList<IProcessDataItem>>();
            m_subscriptions = new Dictionary<Guid, IDisposable>();
            m_providers = new Dictionary<Guid, IDisposable>();
            // An empty Level becomes null. The same value is passed as both bounds to
            // GetRelatedInstances and to CreateExportPackage.
            int? level = DynamicValue.IsNullOrEmpty(Data.Level) ? (int?) null : Data.Level.GetValue(this);
            var context = new ProcessDataProviderExportContext(m_workflowInstance);
            try
            {
                var instances = m_processMonitorService.GetRelatedInstances(m_workflowInstance, level, level);

                foreach (var instanceId in instances)
                {
                    m_processDataPackagesItems.Add(instanceId, new List<IProcessDataItem>());
                    var processDataProvider = ProcessDataProviderExportContext.CreateProcessDataProvider(instanceId, null, null);
                    m_providers.Add(instanceId, processDataProvider);
                    // The lambda captures this iteration's instanceId, so each item goes into the
                    // list of the instance whose provider produced it. An error disposes
                    // everything through OnError.
                    var subscribe = processDataProvider.ObservablePackage.Subscribe(item => OnNext(item, instanceId), OnError);
                    m_subscriptions.Add(instanceId, subscribe);
                    processDataProvider.RunProviders();

                    // Wait blocks until the package sequence ends, so instances are read one at a
                    // time. An error in the sequence is rethrown here and leaves through the
                    // finally block.
                    processDataProvider.ObservablePackage.Wait();
                }
            }
            finally
            {
                // Runs on success and on exceptions. Running it again after OnError is harmless,
                // because the dictionaries were already cleared.
                Clean();
            }

            var content = ExportTrackingHelper.CreateExportPackage(context, m_processDataPackagesItems, level, level, null, null);
            var fileName = ExportTrackingHelper.GetPackageFileName(context);

            var model = new FileDetails(content, fileName, "application/zip", Encoding.UTF8);
            // The file model is stored in session under its file name, and the URL below uses the
            // same name.
            Context.CurrentPage.Session[fileName] = model;

            var url = Context.CurrentPage.ResolveUrl($"~/SessionFileDownload/{fileName}");
            // The redirect runs after a 500 ms delay, and the download URL is passed through
            // UrlEncryptor before it is written into the script.
            var script = $"setTimeout(function(){{location.href='{UrlEncryptor.EncryptUrl(url)}';}},500);";
            ClientScriptProxy.Current.RegisterClientScriptBlock(Context.CallingControl, Context.CallingControl.GetType(),
                                                                "DownloadWorkflowTrackingFile", script, true);
        }

        private void OnNext(IProcessDataItem a_packageItem, Guid a_workflowInstanceId)
        {
            // The list for this id was added before the subscription was made, so the indexer
            // always finds it.
            m_processDataPackagesItems[a_workflowInstanceId].Add(a_packageItem);
        }

        private void OnError(Exception a_error)
        {
            Clean();
        }

        private void Clean()
        {
            foreach (var subscription in m_subscriptions)
            {
                subscription.Value.Dispose();
            }

            m_subscriptions.Clear();

            foreach (var provider in m_providers)
            {
                provider.Value.Dispose();
            }

            m_providers.Clear();
        }
    }

}
