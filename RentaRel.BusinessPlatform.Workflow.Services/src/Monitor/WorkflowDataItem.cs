/*
 * Data contract for one workflow queue row as sent to monitoring clients. Its data members can be
 * set only inside the assembly, and Status folds the activation status and the process status into
 * one number.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor
{
	[Serializable, DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
	public class WorkflowDataItem
	{
		[DataMember]
		public long Row { get; internal set; }

		[DataMember]
		public int QueueId { get; internal set; }

		[DataMember]
		public Guid VersionId { get; internal set; }

		[DataMember]
		public string VersionName { get; internal set; }

		[DataMember]
		public int? DataId { get; internal set; }

		[DataMember]
		public string DataTableName { get; internal set; }

		[DataMember]
		public WorkflowStateMachine.ExecutionStatus ProcessStatus { get; internal set; }

		[DataMember]
		public WorkflowActivationStatus ActivationStatus { get; internal set; }

		[DataMember]
		public string State { get; internal set; }

		[DataMember]
		public DateTime Queued { get; internal set; }

		[DataMember]
		public DateTime? Created { get; internal set; }

		[DataMember]
		public DateTime? StatusChanged { get; internal set; }

		[DataMember]
		public Guid InstanceId { get; internal set; }

		[DataMember]
		public string WorkerStamp { get; internal set; }

		[DataMember]
		public DateTime? WorkerLocked { get; internal set; }

		[DataMember]
		public bool WorkerOffline { get; internal set; }

		[DataMember]
		public string Exception { get; internal set; }

		[DataMember]
		public string ExceptionOperation { get; internal set; }

		[DataMember]
		public DateTime? NextTimer { get; internal set; }

		[DataMember]
		public Guid? FormId { get; internal set; }

		/// <summary>
		/// Status is not a data member, so it is computed on each side from the two serialized
		/// statuses. A Started activation yields the process status value as is. Any other
		/// activation yields its byte value negated; for example, an activation value of 3 gives
		/// -3.
		/// </summary>
		public int Status => ActivationStatus == WorkflowActivationStatus.Started ? (int)ProcessStatus : -(byte)ActivationStatus;
	}
}
