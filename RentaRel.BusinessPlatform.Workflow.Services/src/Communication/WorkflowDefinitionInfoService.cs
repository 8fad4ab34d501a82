/*
 * Reports a workflow definition's input and output parameters. GetInfo loads the signature for a
 * version id from the version server, and GetParameters turns its In and Out variables into
 * WorkflowParameterInfo entries with simplified types. Both sequences then go into a
 * WorkflowDefinitionInfo. The service runs as one shared instance serving concurrent calls, and
 * its only state is the readonly version-server reference set at construction.
 */
using System;
using System.Collections.Generic;
using RentaRel.VersionServer;
using System.ServiceModel;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework.Log;
using RentaRel.WorkflowStateMachine.Definition;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using RentaRel.BusinessPlatform.Workflow.Variables;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Workflow.Services.Communication
{
    /// <summary>
    /// Single instance with Multiple concurrency means every call runs on the same object at the
    /// same time, so no per-call state may be kept in fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [HasDataContext]
    internal class WorkflowDefinitionInfoService : IWorkflowDefinitionInfoService
    {
        private readonly IVersionServerContent m_versionServer;

        /// <summary>
        /// This is a lazy iterator: variables are read and mapped only when the result is
        /// enumerated. Types whose full name starts with "System." keep their type,
        /// StructureVariable and its subclasses become int, and anything else becomes object. For
        /// example, a System.String variable stays string, while a custom class is reported as
        /// object.
        /// </summary>
        private IEnumerable<WorkflowParameterInfo> GetParameters(IWorkflowSignature a_definition, Access a_access)
        {
            foreach (var parameter in a_definition.Variables(a_access))
            {
                if (parameter.Type.FullName.StartsWith(@"System."))
                {
                    yield return new WorkflowParameterInfo(
                        DataKey.GetName(parameter.Name),
                        parameter.Type,
                        parameter.AllowNulls);
                }
                else if (typeof(StructureVariable).IsAssignableFrom(parameter.Type))
                {
                    yield return new WorkflowParameterInfo(
                        DataKey.GetName(parameter.Name),
                        typeof(int),
                        parameter.AllowNulls);
                }
                else
                {
                    yield return new WorkflowParameterInfo(
                        DataKey.GetName(parameter.Name),
                        typeof(object),
                        parameter.AllowNulls);
                }
            }
        }

        public WorkflowDefinitionInfoService(IVersionServerContent a_versionServer)
        {
            m_versionServer = a_versionServer;
        }

        public WorkflowDefinitionInfoService() : this(ObjectBuilder.GetInstance<IVersionServerContent>()) {}

        public WorkflowDefinitionInfo GetInfo(Guid a_versionId)
        {
            try
            {
                var definition = m_versionServer.GetValidContent<IWorkflowSignature>(a_versionId);

                var inArgs = GetParameters(definition, Access.In);
                var outArgs = GetParameters(definition, Access.Out);

                return new WorkflowDefinitionInfo(inArgs, outArgs);
            }
            catch (Exception a_x)
            {
                // Failures are logged with the WorkflowServices resource message and rethrown with
                // a bare throw, so callers see the original exception and stack.
                Logger.LogError(WorkflowServices.BladPodczasPobieraniaWersjiDefinicjiProcesu, a_x);
                throw;
            }
        }
    }
}
