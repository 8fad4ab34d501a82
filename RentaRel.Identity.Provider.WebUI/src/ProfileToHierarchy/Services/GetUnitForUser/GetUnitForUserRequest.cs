/*
 * Request carrying an account name and an application id.
 */
using System.Runtime.Serialization;

namespace ProfileToHierarchy.Services.GetUnitForUser
{
	[DataContract]
	public class GetUnitForUserRequest
	{
		[DataMember]
		public string AccountName { get; set; }

		[DataMember]
		public int ApplicationId { get; set; }
	}
}
