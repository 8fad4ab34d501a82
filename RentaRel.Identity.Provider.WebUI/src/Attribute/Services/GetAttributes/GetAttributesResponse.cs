/*
 * Response contract wrapping a list of attribute templates; the constructor stores the given list
 * reference as is, so null stays null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Attribute.ServiceLayer.DataTransfer;

namespace Attribute.Services.GetAttributes
{
	[DataContract]
	public class GetAttributesResponse
	{
		[DataMember]
		public IList<AttributeTemplateDT> Attributes { get; set; }

		public GetAttributesResponse(IList<AttributeTemplateDT> a_attributes)
		{
			Attributes = a_attributes;
		}
	}
}
