/*
 * Response contract carrying an attribute layout as one string in Body.
 */
using System.Runtime.Serialization;

namespace Attribute.Services.GetAttributesLayout
{
	[DataContract]
	public class GetAttributesLayoutResponse
	{

		[DataMember]
		public string Body { get; set; }


	}
}
