using System;
using System.Collections.Generic;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
    public partial class WorkflowMergeService
    {
        /// <summary>
        /// Loads the version and every sub-workflow it runs synchronously; the definitions are
        /// merged into one only when there is a sub-workflow to merge.
        /// </summary>
        private WorkflowMergeResult GetMergedDefinition(Guid a_versionId)
        {
            var definitions = new Dictionary<Guid, WorkflowDefinition>();
            var subWorkflowSynchronousActivityFound = false;
            var definition = FillDefinitionsRecursively(a_versionId, definitions, ref subWorkflowSynchronousActivityFound);

            var xml = subWorkflowSynchronousActivityFound
                ? MergeWorkflowInternal(a_versionId, definitions)
                : m_definitionSerializer.Serialize(definition);

            return new WorkflowMergeResult(definitions, xml, m_definitionSerializer.Deserialize);
        }
    }
}
