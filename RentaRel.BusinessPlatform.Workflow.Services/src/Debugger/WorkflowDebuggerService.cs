/*
 * Debugger entry points for workflows: sending a user action to a running instance and starting a
 * new instance for debugging. CreateNewForDebugging reads the definition signature from the
 * version server and creates a data element row for each qualifying structure input through
 * CreateDataElement. It adds those rows to the activation data and starts activation. Both public
 * methods wrap any failure in WorkflowProcessMonitorRuntimeException with a WorkflowServices
 * resource message.
 */
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.Framework;
using RentaRel.Framework.Log;
using System;
using System.Linq;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using RentaRel.VersionServer;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Definition;
using RentaRel.BusinessPlatform.DataModule.Utils;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services.Debugger
{
    /// <summary>
    /// Workflow debugger service implementation providing workflow debugging communication methods
    /// </summary>
    [HasDataContext]
    public class WorkflowDebuggerService : IWorkflowDebuggerService
    {
        /// <summary>
        /// Performs selected user action on debugger workflow instance
        /// </summary>
        /// <param name="a_workflowInstanceId">Workflow instance identifier</param>
        /// <param name="a_actionCode">Action code to performe</param>
        /// <param name="a_userId">User identifier</param>
        public void PerformeUserAction(Guid a_workflowInstanceId, string a_actionCode, string a_userId)
        {
            try
            {
                var userAction = ObjectBuilder.GetInstance<IWorkflowUserAction>();
                // The ticket is fetched first and then passed to SendUserAction for the same
                // instance, so the two calls must stay in this order.
                var ticket = userAction.GetActionTicket(a_workflowInstanceId);
                userAction.SendUserAction(a_workflowInstanceId, WorkflowInvokeType.Background, ticket, a_actionCode, a_userId);
            }
            catch (Exception x)
            {
                // The resource format receives the instance id as its single argument.
                throw new WorkflowProcessMonitorRuntimeException(string.Format(WorkflowServices.BladWzbudzeniaProcesuOdId0, a_workflowInstanceId), x);
            }
        }

        /// <summary>
        /// Creates new process for debugging
        /// </summary>
        /// <param name="a_workflowDefinitionVersion">Workflow definition version</param>
        /// <param name="a_userId">User id</param>
        /// <returns>Returns new process instance identifier</returns>
        public Guid CreateNewForDebugging(Guid a_workflowDefinitionVersion, string a_userId)
        {
            try
            {
                var activationParameters = new WorkflowActivationParameters(a_workflowDefinitionVersion, a_userId);

                var versionServerContent = ObjectBuilder.GetInstance<IVersionServerContent>();
                // Selects only variables whose default value is a StructureVariable, that do not
                // allow nulls and whose name passes DataKey.HasInputAccess. The query is deferred
                // and runs once, in the foreach below.
                var inputVariablescreator = from i in versionServerContent.GetValidContent<IWorkflowSignature>(a_workflowDefinitionVersion).Variables
                    select new { Definition = i, Value = i.DefaultValue as StructureVariable } into v
                    where v.Value != null && !v.Definition.AllowNulls && DataKey.HasInputAccess(v.Definition.Name)
                    select v;

                foreach (var variable in inputVariablescreator)
                {
                    var dataElement = CreateDataElement(variable.Value.Id, versionServerContent);
                    // Data is keyed by DataKey.GetName of the variable name, the same naming
                    // GetParameters in WorkflowDefinitionInfoService uses for parameters.
                    activationParameters.Data.Add(DataKey.GetName(variable.Definition.Name), dataElement);
                }

                ObjectBuilder.GetInstance<IWorkflowActivator>().ActivateAsync(activationParameters);
                
                // Returns the id stored in the activation parameters; this method does not wait on
                // ActivateAsync's result.
                return activationParameters.InstanceId;
            }
            catch (Exception x)
            {
                throw new WorkflowProcessMonitorRuntimeException(WorkflowServices.WystapilBladPodczasTworzeniaProcesuDoDebugowania, x);
            }
        }

        /// <summary>
        /// Builds the insert query for the structure version and runs it as a scalar on the
        /// WORKFLOW_TASKS data context. The returned key, converted to int, is paired with the
        /// version id; Convert.ToInt32 turns a null scalar into 0.
        /// </summary>
        private static DataElementInfo CreateDataElement(Guid a_versionId, IVersionServerContent a_versionServer)
        {

            var dataElementInsertQuery = DataElementInsertQueryHelper.GetInsertQuery(a_versionId, a_versionServer);

            return new DataElementInfo(Convert.ToInt32(DataContext.Current("WORKFLOW_TASKS").ExecuteScalar(dataElementInsertQuery)),
                a_versionId);
        }
    }
}
