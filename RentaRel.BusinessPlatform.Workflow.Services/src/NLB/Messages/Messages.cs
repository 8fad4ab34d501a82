/*
 * Serializable NLB message types carrying a worker running flag or a workflow instance id.
 */
using System;

using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
	[Serializable]
	internal sealed class WorkerStatusResponseMessage : Message
	{
		public bool IsRunning { get; set; }

		public override string ToString()
		{
			// Appends the property to the base text, e.g. base text X becomes "X (IsRunning:
			// True)".
			return string.Format("{0} ({1}: {2})", base.ToString(), "IsRunning", IsRunning);
		}
	}

	[Serializable]
	internal sealed class WorkflowLoadedMessage : Message
	{
		public Guid InstanceId { get; set; }

		public override string ToString()
		{
			// Same pattern, e.g. "X (InstanceId: <guid>)"; WorkflowUnloadedMessage formats
			// identically.
			return string.Format("{0} ({1}: {2})", base.ToString(), "InstanceId", InstanceId);
		}
	}

	[Serializable]
	internal sealed class WorkflowUnloadedMessage : Message
	{
		public Guid InstanceId { get; set; }

		public override string ToString()
		{
			return string.Format("{0} ({1}: {2})", base.ToString(), "InstanceId", InstanceId);
		}
	}
}
