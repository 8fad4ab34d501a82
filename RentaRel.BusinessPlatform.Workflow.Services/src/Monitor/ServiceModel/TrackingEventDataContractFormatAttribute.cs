/*
 * Swaps the WCF data contract serializer on an operation for one that routes dictionaries through
 * a surrogate. The attribute, applied on both the client and the dispatch side, replaces the
 * operation's DataContractSerializerOperationBehavior with a derived behavior whose serializers
 * carry a TrackingEventDataTypeSurrogate. When serializing, the surrogate collapses a non-empty
 * string-keyed read-only dictionary into a one-entry dictionary whose empty-string key holds text
 * produced by an ITrackingDataSerializer. When deserializing, it turns such an entry back through
 * the same serializer.
 */
using System;
using System.Reactive;
using System.Runtime.Serialization;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using RentaRel.Framework;
using RentaRel.WorkflowStateMachine.Impl.Tracking;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.ServiceModel
{
	public sealed class TrackingEventDataContractFormatAttribute : Attribute, IOperationBehavior
	{
		public void AddBindingParameters(OperationDescription a_description,
		                                 BindingParameterCollection a_parameters) { }
		public void ApplyClientBehavior(OperationDescription a_description, ClientOperation a_proxy)
		{
			ReplaceDataContractSerializerOperationBehavior(a_description);
		}
		public void ApplyDispatchBehavior(OperationDescription a_description, DispatchOperation a_dispatch)
		{
			ReplaceDataContractSerializerOperationBehavior(a_description);
		}
		public void Validate(OperationDescription a_description) {}

		/// <summary>
		/// Runs for both proxy and dispatcher so both ends share the surrogate. Removing the stock
		/// behavior first leaves the derived one as the only serializer behavior of that kind on
		/// the operation.
		/// </summary>
		private static void ReplaceDataContractSerializerOperationBehavior(OperationDescription a_description)
		{
			var dataContractBehavior = a_description.Behaviors.Find<DataContractSerializerOperationBehavior>();
			// Mono's WCF puts no serializer behaviour on the operation (and changes to the behaviours while it applies
			// them throw there): there is nothing to replace.
			if (dataContractBehavior == null)
				return;
			a_description.Behaviors.Remove(dataContractBehavior);

			a_description.Behaviors.Add(new TrackingEventDataContractSerializerOperationBehavior(a_description));
		}
	}

	internal class TrackingEventDataContractSerializerOperationBehavior : DataContractSerializerOperationBehavior
	{
		private readonly IDataContractSurrogate m_dataContractSurrogate;

		public TrackingEventDataContractSerializerOperationBehavior(OperationDescription a_operationDescription) : base(a_operationDescription)
		{
			// One surrogate instance is created per behavior and shared by every serializer that
			// behavior creates.
			m_dataContractSurrogate = ObjectBuilder.GetInstance<TrackingEventDataTypeSurrogate>();
		}

		public override XmlObjectSerializer CreateSerializer(Type a_type, string a_name, string a_ns, IList<Type> a_knownTypes)
		{
			// Both overloads use the same settings: an item limit of int.MaxValue for the object
			// graph, extension data kept, object references preserved so shared objects are
			// written once, and the surrogate attached.
			return new DataContractSerializer(a_type, a_name, a_ns, a_knownTypes, int.MaxValue, false, true, m_dataContractSurrogate);
		}

		public override XmlObjectSerializer CreateSerializer(Type a_type, XmlDictionaryString a_name, XmlDictionaryString a_ns, IList<Type> a_knownTypes)
		{
			return new DataContractSerializer(a_type, a_name, a_ns, a_knownTypes, int.MaxValue, false, true, m_dataContractSurrogate);
		}
	}

	internal class TrackingEventDataTypeSurrogate : IDataContractSurrogate
	{
		private readonly ITrackingDataSerializer m_dataSerializer;

		public TrackingEventDataTypeSurrogate(ITrackingDataSerializer a_dataSerializer)
		{
			m_dataSerializer = a_dataSerializer;
		}

		public Type GetDataContractType(Type a_type)
		{
			return a_type;
		}

		public object GetObjectToSerialize(object a_obj, Type a_targetType)
		{
			// Empty dictionaries pass through unchanged. For example, {"a": 1} becomes a
			// dictionary whose only entry has the empty-string key and the serialized text of
			// {"a": 1}; ToDictionary copies the entries into a Dictionary first.
			if (a_obj is IReadOnlyDictionary<string, object> dict && dict.Count > 0)
			{
				var str = m_dataSerializer.Serialize(dict.ToDictionary(e => e.Key, e => e.Value));
				a_obj = new ReadOnlyDictionary<string, object>(new Dictionary<string, object>
															   {
															   	{string.Empty, str}
															   });
			}

			return a_obj;
		}

		public object GetDeserializedObject(object a_obj, Type a_targetType)
		{
			// Only a dictionary with a non-null empty-string entry is restored, and the
			// deserialized value of that entry's text replaces the dictionary. Any other object
			// comes back as read.
			if (a_obj is IReadOnlyDictionary<string, object> dict && dict.TryGetValue(string.Empty, out var val) && val != null)
			{
				a_obj = m_dataSerializer.Deserialize(val.ToString());
			}

			return a_obj;
		}

		/// <summary>
		/// Import and export hooks are left uncustomized: no type mapping on import, declarations
		/// unchanged, and no custom data.
		/// </summary>
		public Type GetReferencedTypeOnImport(string a_typeName, string a_typeNamespace, object a_customData)
		{
			return null;
		}

		public System.CodeDom.CodeTypeDeclaration ProcessImportedType(
			System.CodeDom.CodeTypeDeclaration a_typeDeclaration, System.CodeDom.CodeCompileUnit a_compileUnit)
		{
			return a_typeDeclaration;
		}

		public object GetCustomDataToExport(Type a_clrType, Type a_dataContractType)
		{
			return null;
		}

		public object GetCustomDataToExport(MemberInfo a_memberInfo, Type a_dataContractType)
		{
			return null;
		}

		public void GetKnownCustomDataTypes(Collection<Type> a_customDataTypes) { }
	}
}
