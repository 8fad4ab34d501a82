/*
 * Result of an attribute update: a success flag, exposed as a public field rather than a property,
 * and a string-keyed error dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Attribute.Services.UpdateAttributes
{
	[DataContract]
	public class UpdateAttributesResponse
	{
		[DataMember]
		public bool Success;

		[DataMember]
		public Dictionary<string, string> Errors { get; set; }

		public UpdateAttributesResponse(bool a_success, Dictionary<string,string> a_dictionary)
		{
			Success = a_success;
			Errors = a_dictionary;
		}
	}
}
