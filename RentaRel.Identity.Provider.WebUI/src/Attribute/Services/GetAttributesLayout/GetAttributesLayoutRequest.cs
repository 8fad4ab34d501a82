/*
 * Request contract naming, by Guid, the object type whose attribute layout is wanted.
 */
using System;
using System.Runtime.Serialization;

namespace Attribute.Services.GetAttributesLayout
{
	[DataContract]
	public class GetAttributesLayoutRequest
	{
		[DataMember]
		public Guid ObjectType { get; set; }
	}
}
