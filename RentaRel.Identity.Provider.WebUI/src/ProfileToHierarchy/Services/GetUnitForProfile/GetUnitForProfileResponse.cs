/*
 * Response that reduces a unit to its Id. A unit with Id 7 yields 7, and a null unit leaves UnitId
 * null.
 */
using System.Runtime.Serialization;
using ProfileToHierarchy.ServiceLayer.DataTransfer;

namespace ProfileToHierarchy.Services.GetUnitForProfile
{
	[DataContract]
	public class GetUnitForProfileResponse
	{
		[DataMember]
		public int? UnitId { get; set; }

		public GetUnitForProfileResponse( UnitDT a_unit )
		{
			if( a_unit != null )
			{
				UnitId = a_unit.Id;
			}
		}
	}
}
