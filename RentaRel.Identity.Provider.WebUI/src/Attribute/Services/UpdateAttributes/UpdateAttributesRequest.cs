/*
 * Request contract naming one object by type Guid and string id, with a string-to-string
 * dictionary of attribute values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Attribute.Services.UpdateAttributes
{
	[DataContract]
	public class UpdateAttributesRequest
	{
		[DataMember]
		public Guid ObjectType { get; set; }

		[DataMember]
		public string ObjectId { get; set; }

		[DataMember]
		public IDictionary<string, string> AttributesValues { get; set; }
	}
}
