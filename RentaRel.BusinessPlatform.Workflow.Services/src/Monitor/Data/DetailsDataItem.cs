/*
 * Holds the monitor's detailed snapshot of one workflow instance (queue, activation, status,
 * state, timers, data and its list of executions) and writes it to or reads it from XML. Scalar
 * values become XML attributes, while Executions, the exception texts, the data strings and
 * PrimaryDataElement become child elements. The ShouldSerialize methods follow the XmlSerializer
 * convention, so null or empty values are left out instead of being written empty. Write wraps the
 * object in the private DetailsItem holder before serializing. Read unwraps the holder it
 * deserializes and returns a new object rather than filling the one it is called on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using RentaRel.Framework.Serialization;

using RentaRel.WorkflowStateMachine;

using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data
{
	[Serializable]
	[DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
	public sealed class DetailsDataItem : IProcessDataItem
	{
		/// <summary>
		/// Private holder that puts the item under a DetailsItem element; Seal wraps it on write
		/// and Unseal takes it back out on read.
		/// </summary>
		private sealed class DetailsItem
		{
			[XmlElement("DetailsItem")]
			private DetailsDataItem m_detailsItem;
			
			internal static DetailsDataItem Unseal(DetailsItem a_item)
			{
				return a_item.m_detailsItem;
			}
			
			internal static DetailsItem Seal(DetailsDataItem a_item)
			{
				return new DetailsItem { m_detailsItem = a_item };
			}
		}
		
		[Serializable]
		[DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
		public sealed class Execution : IEquatable<Execution>
		{
			[DataMember]
			[XmlAttribute]
			public int No { get; internal set; }
		
			[DataMember]
			[XmlAttribute]
			public ExecutionStatus StatusBegin { get; internal set; }
		
			[DataMember]
			[XmlAttribute]
			public ExecutionStatus? StatusEnd { get; internal set; }
			bool ShouldSerializeStatusEnd() { return StatusEnd.HasValue; }
		
			[DataMember]
			[XmlAttribute]
			public DateTime DateBegin { get; internal set; }
		
			[DataMember]
			[XmlAttribute]
			public DateTime? DateEnd { get; internal set; }
			bool ShouldSerializeDateEnd() { return DateEnd.HasValue; }

			[DataMember]
			[XmlAttribute]
			public Guid? TypeId { get; internal set; }

			/// <summary>
			/// Value equality over all six properties, where nullable members count as equal when
			/// both are null, so two runs with no end that share No, begin values and TypeId are
			/// equal.
			/// </summary>
			public bool Equals(Execution other)
			{
				if (ReferenceEquals(other, null))
					return false;
				if (ReferenceEquals(this, other))
					return true;

				return
					No == other.No &&
					StatusBegin == other.StatusBegin &&
					StatusEnd == other.StatusEnd &&
					DateBegin.Equals(other.DateBegin) &&
					DateEnd.Equals(other.DateEnd) &&
					TypeId.Equals(other.TypeId);
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(obj, null))
					return false;
				if (ReferenceEquals(this, obj))
					return true;

				return obj is Execution && Equals((Execution)obj);
			}

			/// <summary>
			/// Mixes the same six properties that Equals compares, so equal executions hash alike;
			/// unchecked lets the multiply by 397 wrap on overflow instead of throwing.
			/// </summary>
			public override int GetHashCode()
			{
				unchecked
				{
					var hashCode = No;
					hashCode = (hashCode*397) ^ (int)StatusBegin;
					hashCode = (hashCode*397) ^ StatusEnd.GetHashCode();
					hashCode = (hashCode*397) ^ DateBegin.GetHashCode();
					hashCode = (hashCode*397) ^ DateEnd.GetHashCode();
					hashCode = (hashCode*397) ^ TypeId.GetHashCode();
					return hashCode;
				}
			}

			public static bool operator == (Execution left, Execution right)
			{
				// The static object.Equals returns true for two nulls and false when only one is
				// null, and otherwise calls the overridden Equals, so the operator never throws on
				// null.
				return Equals(left, right);
			}
        
			public static bool operator != (Execution left, Execution right)
			{
				return !Equals(left, right);
			}
		}
		
		[Serializable]
		[DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
		public sealed class DataElement
		{
			[DataMember]
			[XmlAttribute]
			public string PrimaryDataElementTable { get; internal set; }
			bool ShouldSerializePrimaryDataElementTable() { return !string.IsNullOrEmpty(PrimaryDataElementTable); }

			[DataMember]
			[XmlAttribute]
			public int? PrimaryDataElementId { get; internal set; }
			bool ShouldSerializePrimaryDataElementId() { return PrimaryDataElementId.HasValue; }
			
			[DataMember]
			[XmlAttribute]
			public Guid? PrimaryDataElementVersionId { get; internal set; }
			bool ShouldSerializePrimaryDataElementVersionId() { return PrimaryDataElementVersionId.HasValue; }

			/// <summary>
			/// True when at least one of the three parts is set; a table name with no id still
			/// counts, while an instance with all three empty is not written out.
			/// </summary>
			internal bool HasValue()
			{
				return
					ShouldSerializePrimaryDataElementTable() ||
					ShouldSerializePrimaryDataElementId() ||
					ShouldSerializePrimaryDataElementVersionId();
			}
		}

		[DataMember] 
		[XmlAttribute] 
		public Guid InstanceId { get; internal set; }

		[DataMember]
		[XmlAttribute]
		public Guid VersionId { get; internal set; }
			
		[DataMember]
		[XmlAttribute]
		public string VersionName { get; internal set; }
			
		[DataMember]
		[XmlAttribute]
		public int QueueId { get; internal set; }
			
		[DataMember]
		[XmlAttribute]
		public string FixedWorker { get; internal set; }
		bool ShouldSerializeFixedWorker() { return !string.IsNullOrEmpty(FixedWorker); }
			
		[DataMember]
		[XmlAttribute]
		public DateTime DateAdded { get; internal set; }
			
		[DataMember]
		[XmlAttribute]
		public WorkflowActivationStatus ActivationStatus { get; internal set; }
			
		[DataMember]
		[XmlAttribute]
		public WorkflowInvokeType InvokeType { get; internal set; }
			
		[DataMember]
		[XmlAttribute]
		public Guid? ParentInstanceId { get; internal set; }
		bool ShouldSerializeParentInstanceId() { return ParentInstanceId.HasValue; }
			
		[DataMember]
		[XmlAttribute]
		public string ParentOperation { get; internal set; }
		bool ShouldSerializeParentOperation() { return !string.IsNullOrEmpty(ParentOperation); }
			
		[DataMember]
		[XmlAttribute]
		public DateTime? WorkerLocked { get; internal set; }
		bool ShouldSerializeWorkerLocked() { return WorkerLocked.HasValue; }
			
		[DataMember]
		[XmlAttribute]
		public string WorkerStamp { get; internal set; }
		bool ShouldSerializeWorkerStamp() { return !string.IsNullOrEmpty(WorkerStamp); }
			
		[DataMember]
		[XmlAttribute]
		public ExecutionStatus ProcessStatus { get; internal set; }

		/// <summary>
		/// Returns the end status of the execution numbered executionNo, or of the highest-numbered
		/// execution when executionNo is zero or negative. It falls back to ProcessStatus when
		/// there are no executions, when the number is not found, or when that execution has no end
		/// status. Example: with execution 1 ended and execution 2 not ended, passing 0 picks 2 and
		/// returns ProcessStatus, and passing 1 returns the end status of 1.
		/// </summary>
		public ExecutionStatus GetProcessStatus(int executionNo)
		{
			if(Executions != null && Executions.Length > 0)
			{
				var no = executionNo > 0 ? executionNo : Executions.Max(i => i.No);

				// FirstOrDefault gives null for a number that is not found, and ?. turns that into
				// a null status, so both cases share the fallback below.
				ExecutionStatus? result = Executions.FirstOrDefault(i => i.No == no)?.StatusEnd;

				if (result == null)
					return ProcessStatus;

				return result.Value;
			}

			return ProcessStatus;
		}

		[DataMember]
		[XmlAttribute]
		public string ExceptionOperation { get; internal set; }
		bool ShouldSerializeExceptionOperation() { return !string.IsNullOrEmpty(ExceptionOperation); }
			
		[DataMember]
		[XmlAttribute]
		public DateTime? ProcessStatusChanged { get; internal set; }
		bool ShouldSerializeProcessStatusChanged() { return ProcessStatusChanged.HasValue; }
			
		[DataMember]
		[XmlAttribute]
		public Guid? TypeId { get; internal set; }
		bool ShouldSerializeTypeId() { return TypeId.HasValue; }
		
		[DataMember]
		[XmlAttribute]
		public DateTime? SnapshotCreated { get; internal set; }
		bool ShouldSerializeSnapshotCreated() { return SnapshotCreated.HasValue; }
		
		[DataMember]
		[XmlAttribute]
		public DateTime? InstanceCreated { get; internal set; }
		bool ShouldSerializeInstanceCreated() { return InstanceCreated.HasValue; }
		
		[DataMember]
		[XmlAttribute]
		public string CurrentState { get; internal set; }
		bool ShouldSerializeCurrentState() { return !string.IsNullOrEmpty(CurrentState); }
		
		[DataMember]
		[XmlAttribute]
		public DateTime? StateChanged { get; internal set; }
		bool ShouldSerializeStateChanged() { return StateChanged.HasValue; }
		
		[DataMember]
		[XmlAttribute]
		public Guid? FormId { get; internal set; }
		bool ShouldSerializeFormId() { return FormId.HasValue; }

		[DataMember]
		[XmlAttribute]
		public string UserId { get; internal set; }
		bool ShouldSerializeUserId() { return !string.IsNullOrEmpty(UserId); }

		[DataMember]
		[XmlAttribute]
		public DateTime? NextTimer { get; internal set; }
		bool ShouldSerializeNextTimer() { return NextTimer.HasValue; }
		
		[DataMember]
		public Execution[] Executions { get; internal set; }
			
		[DataMember]
		public string Exception { get; internal set; }
		bool ShouldSerializeException() { return !string.IsNullOrEmpty(Exception); }
		
		[DataMember]
		public string CurrentData { get; internal set; }
		bool ShouldSerializeCurrentData() { return !string.IsNullOrEmpty(CurrentData); }

		[DataMember]
		public string ActivationData { get; internal set; }
		bool ShouldSerializeActivationData() { return !string.IsNullOrEmpty(ActivationData); }

		[DataMember]
		public string ActivationException { get; internal set; }
		bool ShouldSerializeActivationException() { return !string.IsNullOrEmpty(ActivationException); }

		[DataMember]
		public DataElement PrimaryDataElement { get; internal set; }
		/// <summary>
		/// A null PrimaryDataElement gives false, as does one whose parts are all empty.
		/// </summary>
		bool ShouldSerializePrimaryDataElement() { return PrimaryDataElement?.HasValue() ?? false; }

		/// <summary>
		/// Yields TypeId only when it is set, so the sequence holds zero or one id.
		/// </summary>
		public IEnumerable<Guid> RequiredSnapshots()
		{
			if(TypeId.HasValue)
				yield return TypeId.Value;
		}
		
		/// <summary>
		/// Reads XML from the reader's underlying stream and ignores whitespace; it returns the
		/// unwrapped item and leaves the instance it is called on unchanged.
		/// </summary>
		public IProcessDataItem Read(StreamReader a_reader)
		{
			var stream = a_reader.BaseStream;
			using (var r = XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true }))
			{
				return DetailsItem.Unseal(XmlSerializers.Default.Deserialize<DetailsItem>(r));
			}
		}
		
		public void Write(StreamWriter a_writer)
		{
			var detailsItem = DetailsItem.Seal(this);

			// Output is indented with tabs and has no XML declaration; the outer DetailsDataItem
			// element encloses the serialized holder.
			using (var w = XmlWriter.Create(a_writer, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, IndentChars = "\t" }))
			{
				w.WriteStartElement("DetailsDataItem");
				XmlSerializers.Default.Serialize(detailsItem,w);
				w.WriteEndElement();
			}
		}
	}
}
