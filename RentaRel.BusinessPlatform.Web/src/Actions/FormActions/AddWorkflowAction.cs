/*
 * Starts a workflow instance from a form. It first resolves the workflow version from the action
 * data. It then builds the input parameters, either from the calling control's data record when
 * the form uses the new data structures, or by running the configured input mappings. The workflow
 * is activated under the current user. With the new structures and output mappings enabled, the
 * form data is refreshed and the workflow's output values are written into a record and mapped
 * back onto the form. Finally it either navigates to the workflow view or shows an optional info
 * message.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.Controls.Utils;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Web.Actions.ListActions;
using RentaRel.BusinessPlatform.Web.Actions.ListActions.Exceptions;
using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.VersionServer;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.BusinessPlatform.Web.Actions.FormActions
{
    public class AddWorkflowAction : FormAction<AddWorkflowActionData>
    {
        private readonly IUserManager m_userManager;
        private readonly IWorkflowActivator m_workflowActivator;
        public AddWorkflowAction(IUserManager a_userManager, IWorkflowActivator a_workflowActivator)
        {
            m_userManager = a_userManager;
            m_workflowActivator = a_workflowActivator;
        }

        protected override void ExecuteAction()
        {
            VersionId versionUri;

            // Any failure while evaluating the version value is rethrown as a FormException that
            // carries a localized message and keeps the original exception as the inner one.
            try
            {
                versionUri = Data.Version.GetValue(this);
            }
            catch (Exception exception)
            {
                throw new FormException(RentaRel.BusinessPlatform.Web.Resources.Lang.Web.NieUdaloSieWyznaczycProcesuNaPodstawieFormuly, exception);
            }

            IDictionary<string, object> inputParameters;

            // The element is cast with `as`, so an element that is not a DataRecord reaches the
            // helper as null.
            if (Context.Form.UseNewDataStructures)
            {
                inputParameters = WorkflowMappingHelper.GetInputParameters(Data.InputParametersRoot, Context.CallingControl.DataAccess.Element as VTS2.Base.Data.DataRecord);
            }
            else
            {
                var dataElementContext = GetDataElementContext();
                // When a data element context is present, its structure id and element are passed
                // so the mappings can read from that element. Otherwise only the version id and
                // the configured mappings are used.
                inputParameters = dataElementContext.IsPresent ?

                   MappingsExecutorHelper.ExecuteWorkflowInputMappings(versionUri.Id, dataElementContext.StructureId, dataElementContext.DataElement, Data.InputMappings, Configuration) :

                    MappingsExecutorHelper.ExecuteWorkflowInputMappings(versionUri.Id, Data.InputMappings, Configuration);

            }

            var currentUserInfo = m_userManager.GetCurrentUserInfo();

            // AsynchronousInvoke chooses AsyncRequest over Request, and priority is always Normal.
            // The user id is passed as the string form of the current user's ID.
            var parameters = new WorkflowActivationParameters(
                versionUri.Id,
                currentUserInfo.ID.ToString(),
                Data.AsynchronousInvoke ? WorkflowInvokeType.AsyncRequest : WorkflowInvokeType.Request,
                Priority.Normal,
                inputParameters);

            var instanceInformation = m_workflowActivator.Activate(parameters);

            // Refresh runs before the output record is resolved. The record is resolved with the
            // same initial resolver as the inputs and its schema is forced to the configured
            // output structure. It is then filled from the instance information and mapped in
            // place with isOutputMapping set to true.
            if (Context.Form.UseNewDataStructures && Data.DoOutputMappings)
            {
                Context.Form.DataAccess.Refresh(Context.Form);
                var outputRecord = ((DataRecord)Context.CallingControl.DataAccess.Element).ResolveRecord(Data.InputParametersRoot.InitialResolver);
                outputRecord.ForceSetSchema(Data.OutputStruct, false);
                WorkflowMappingHelper.ApplyOutputParameters(instanceInformation.Value, outputRecord);
                DoMappings(Data.OutputMapInPlace, outputRecord.Root, true);
            }

            // Navigation takes precedence over the message. The message is shown only when
            // navigation is off and the message value is not null, empty or default.
            if (Data.NavigateToWorkflowView)
            {
                // The navigation target takes its instance id from the activation parameters. Its
                // state is a slim representation built from the information that Activate
                // returned.
                var workflowNavigationData = new RentaRel.BusinessPlatform.Workflow.Navigation.WorkflowNavigationData
                {
                    InstanceId = parameters.InstanceId,
                    WorkflowState = SlimStateRepresentationFactory.Create(instanceInformation.Value),
                    AsynchronousInvoke = Data.AsynchronousInvoke
                };

                ActionHelper.NavigateToElement(workflowNavigationData, Data, Context, this);
            }
            else if (!Data.Message.IsNullOrEmptyOrDefault())
            {
                RentaRel.Framework.UserMessages.UserMessage.ShowInfo(Data.Message.GetValue(this));
            }
        }

        public override void ExecuteIfAsynchronousPage()
        {
            // Any reload kind other than Request, combined with navigation to the workflow view,
            // throws. The action details are appended to the exception text.
            if (Context.ReloadKind != ReloadKinds.Request && Data.NavigateToWorkflowView)
            {
                throw new Exception("Add workflow action with additional navigation is not supported on asynchronous container. Action details: " + GetAdditionalActionInfo());
            }
        }

        /// <summary>
        /// Each mapping this action performs, including the output mapping above, is preceded by a
        /// save of the current form element.
        /// </summary>
        protected override DataRecord DoMappings(VtsSchemaMapInPlace mapping, DataRecord record, bool isOutputMapping)
        {
            Context.Form.DataAccess.SaveElement();
            return base.DoMappings(mapping, record, isOutputMapping);
        }
    }
}
