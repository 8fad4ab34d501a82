/*
 * Request contract pairing an object type Guid with a designer Layout object sent as a structure
 * rather than a string.
 */
using System;
using System.Runtime.Serialization;
using Attribute.ServiceLayer.Utils.Designer;

namespace Attribute.Services.UpdateAttributesLayout
{
	[DataContract]
	public class UpdateAttributesLayoutRequest
	{
		[DataMember]
		public Guid ObjectType { get; set; }

		[DataMember]
		public Layout Layout { get; set; }
	}
}
