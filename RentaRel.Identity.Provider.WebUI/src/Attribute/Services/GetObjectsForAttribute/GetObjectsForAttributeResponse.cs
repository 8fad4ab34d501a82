/*
 * Response contract returning object ids as strings; the constructor keeps the given sequence, so
 * a lazy sequence is enumerated only during serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Attribute.Services.GetObjectsForAttribute
{
	[DataContract]
	public class GetObjectsForAttributeResponse
	{
		[DataMember]
		public IEnumerable<string> ObjectsId { get; set; }

		public GetObjectsForAttributeResponse(IEnumerable<string> a_objectsId)
		{
			ObjectsId = a_objectsId;
		}
	}
}
