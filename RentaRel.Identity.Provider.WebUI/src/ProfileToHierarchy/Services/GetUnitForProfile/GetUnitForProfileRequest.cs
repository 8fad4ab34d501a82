/*
 * Request naming the profile whose linked unit GetUnitForProfile looks up.
 */
using System.Runtime.Serialization;
using ProfileToHierarchy.ServiceLayer.DataTransfer;

namespace ProfileToHierarchy.Services.GetUnitForProfile
{
	[DataContract]
	public class GetUnitForProfileRequest
	{
		[DataMember]
		public int ProfileId { get; set; }
	}
}
