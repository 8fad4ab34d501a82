using System;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Definition;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Services
{
  /// <summary>
  /// A stored definition of a version that instances run: its id, version, XML and the workflow built from it (on
  /// first use).
  /// </summary>
  public class WorkflowSnapshot
  {
    private readonly Lazy<IWorkflow> m_workflow;

    public WorkflowSnapshot(Guid a_id, Guid a_versionId, (string Xml, Lazy<WorkflowDefinition> Definition) a_definition)
    {
      Id = a_id;
      VersionId = a_versionId;
      Xml = a_definition.Xml;
      m_workflow = new Lazy<IWorkflow>(() => new RentaRel.WorkflowStateMachine.RuntimeWorkflow(a_definition.Definition.Value, a_id));
    }

    public Guid Id { get; }

    public Guid VersionId { get; }

    public string Xml { get; }

    public IWorkflow Workflow => m_workflow.Value;

    public WorkflowDefinition Definition => Workflow.Definition;
  }
}
