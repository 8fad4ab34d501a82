using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor
{
	/// <summary>
	/// WorkflowInfo data transfer class.
	/// </summary>
	[Serializable, DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
	public class WorkflowInfo : IEquatable<WorkflowInfo>
	{
		/// <summary>
		/// Unique identifier of Workflow instance.
		/// </summary>
		[DataMember]
		public Guid InstanceId { get; internal set; }

		/// <summary>
		/// Name and TypeId, together with InstanceId, make up equality.
		/// </summary>
		[DataMember]
		public string Name { get; internal set; }

		[DataMember]
		public Guid TypeId { get; internal set; }

		/// <summary>
		/// Indicates if current object is equal to another subclassed object.
		/// </summary>
		/// <param name="a_other">Object to be compared.</param>
		/// <returns>True if objects are equal.</returns>
		public bool Equals(WorkflowInfo a_other)
		{
			// Throws NullReferenceException when a_other is null. Object.Equals and GetHashCode
			// are not overridden, so hashing collections still use reference identity.
			return InstanceId == a_other.InstanceId && Name == a_other.Name && TypeId == a_other.TypeId;
		}
	}
}
