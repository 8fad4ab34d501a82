/*
 * Request contract pairing an object type Guid with an attribute name and value, all plain
 * serialized members.
 */
using System;
using System.Runtime.Serialization;
namespace Attribute.Services.GetObjectsForAttribute
{
	[DataContract]
	public class GetObjectsForAttributeRequest
	{
		[DataMember]
		public Guid ObjectType { get; set; }

		[DataMember]
		public string AttributeName { get; set; }

		[DataMember]
		public string AttributeValue { get; set; }
	}
}
