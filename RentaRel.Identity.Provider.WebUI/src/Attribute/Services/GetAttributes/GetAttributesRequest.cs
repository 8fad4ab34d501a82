/*
 * Request contract for reading one object's attributes: a type Guid, a string object id, an
 * optional visibility flag and a name.
 */
using System;
using System.Runtime.Serialization;

namespace Attribute.Services.GetAttributes
{
	[DataContract]
	public class GetAttributesRequest
	{
		[DataMember]
		public Guid ObjectType { get; set; }

		[DataMember]
		public string ObjectId { get; set; }

		[DataMember]
		public bool? Visible { get; set; }

		[DataMember]
		public string Name { get; set; }
	}
}
