/*
 * Serializable message that describes a task for the workflow services. The constructor defaults a
 * new task to status New, high priority and an empty workflow instance id. Id, TaskStatus and
 * ClientAddress can be set only inside the assembly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
	[Serializable]
	public sealed class TaskMessage : Message
	{
		public TaskMessage()
		{
			TaskStatus = TaskStatus.New;
			Priority = Priority.High;
			WorkflowInstanceId = Guid.Empty;
		}

		public int Id { get; internal set; }

		public TaskStatus TaskStatus { get; internal set; }

		public string ClientAddress { get; internal set; }

		public Priority Priority { get; set; }

		public object Object { get; set; }

		public string UserId { get; set; }

		public Guid WorkflowInstanceId { get; set; }

		public bool Async { get; set; }

		public TaskType TaskType { get; set; }

		/// <summary>
		/// Lists every property except Object, for use in logs.
		/// </summary>
		public override string ToString()
		{
			return $"{nameof(TaskType)}: {TaskType}, {nameof(Id)}: {Id}, {nameof(TaskStatus)}: {TaskStatus}, {nameof(WorkflowInstanceId)}: {WorkflowInstanceId}, {nameof(Async)}: {Async}, {nameof(ClientAddress)}: {ClientAddress}, {nameof(Priority)}: {Priority}, {nameof(UserId)}: {UserId}";
		}
	}
}
