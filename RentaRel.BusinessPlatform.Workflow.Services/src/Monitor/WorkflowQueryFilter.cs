using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor
{
	/// <summary>
	/// Query criteria for the workflow monitor; each null member leaves that criterion out.
	/// </summary>
	[Serializable, DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
	public class WorkflowQueryFilter
	{
		/// <summary>
		/// Workflow instance Id
		/// </summary>
		[DataMember]
		public Guid? InstanceId { get; set; }

		/// <summary>
		/// Workflow queued time - range of times. If not set all instances will be send.
		/// </summary>
		[DataMember]
		public DateTime? QueuedFrom { get; set; }

		/// <summary>
		/// Workflow queued time - range of times. If not set all instances will be send.
		/// </summary>
		[DataMember]
		public DateTime? QueuedTo { get; set; }

		/// <summary>
		/// Workflow created time - range of times. If not set all instances will be send.
		/// </summary>
		[DataMember]
		public DateTime? CreatedFrom { get; set; }

		/// <summary>
		/// Workflow created time - range of times. If not set all instances will be send.
		/// </summary>
		[DataMember]
		public DateTime? CreatedTo { get; set; }

		/// <summary>
		/// Workflow status changed time - range of times. If not set all instances will be send.
		/// </summary>
		[DataMember]
		public DateTime? StatusChangedFrom { get; set; }

		/// <summary>
		/// Workflow status changed time - range of times. If not set all instances will be send.
		/// </summary>
		[DataMember]
		public DateTime? StatusChangedTo { get; set; }

		/// <summary>
		/// Filter by process status - not null.
		/// </summary>
		[DataMember]
		public WorkflowStateMachine.ExecutionStatus? ProcessStatus { get; set; }

		/// <summary>
		/// Filter by activation status - not null.
		/// </summary>
		[DataMember]
		public WorkflowActivationStatus? ActivationStatus { get; set; }

		/// <summary>
		/// Filter by Workflow version Id - if not null.
		/// </summary>
		[DataMember]
		public Guid? WorkflowVersionId { get; set; }

		/// <summary>
		/// Filter by Workflow version name - if not null.
		/// </summary>
		[DataMember]
		public string WorkflowVersionName { get; set; }

		/// <summary>
		/// Filter by Workflow queue Id - if not null. Other filters do not apply in this case.
		/// </summary>
		[DataMember]
		public long? QueueId { get; set; }

		/// <summary>
		/// Filter by Workflow instance state - if not null.
		/// </summary>
		[DataMember]
		public string State { get; set; }

		/// <summary>
		/// Filter by Bound Data element Id - if not null.
		/// </summary>
		[DataMember]
		public long? DataElementId { get; set; }

		/// <summary>
		/// Filter by Bound Data element table name
		/// <remarks>Used with DataElementId</remarks>
		/// </summary>
		[DataMember]
		public string DataElementTableName { get; set; }

		/// <summary>
		/// Filter by Bound Data element version Id - if not null.
		/// <remarks>Used with DataElementId</remarks>
		/// </summary>
		[DataMember]
		public Guid? DataElementVersionId { get; set; }

		/// <summary>
		/// Filter by worker stamp - if not null.
		/// </summary>
		[DataMember]
		public string WorkerStamp { get; set; }

		/// <summary>
		/// Filter by worker locked date&time - if not null.
		/// </summary>
		[DataMember]
		public DateTime? WorkerLockedFrom { get; set; }

		/// <summary>
		/// Filter by worker locked date&time - if not null.
		/// </summary>
		[DataMember]
		public DateTime? WorkerLockedTo { get; set; }
	}
}
