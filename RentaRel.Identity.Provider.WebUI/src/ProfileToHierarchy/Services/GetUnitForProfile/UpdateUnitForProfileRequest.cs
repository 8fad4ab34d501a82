/*
 * Request carrying two unit ids, an old one and a new one.
 */
using System.Runtime.Serialization;

namespace ProfileToHierarchy.Services.GetUnitForProfile
{
	[DataContract]
	public class UpdateUnitForProfileRequest
	{
		[DataMember]
		public int OldUnitID { get; set; }

		[DataMember]
		public int NewUnitID { get; set; }
	}
}
