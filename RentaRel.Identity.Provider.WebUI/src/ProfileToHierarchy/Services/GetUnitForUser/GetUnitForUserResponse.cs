/*
 * Response that reduces a unit to its Id. A null unit leaves UnitId null instead of throwing.
 */
using System.Runtime.Serialization;
using ProfileToHierarchy.ServiceLayer.DataTransfer;

namespace ProfileToHierarchy.Services.GetUnitForUser
{
	[DataContract]
	public class GetUnitForUserResponse
	{
		[DataMember]
		public int? UnitId { get; set; }

		public GetUnitForUserResponse( UnitDT a_unit )
		{
			if( a_unit != null )
			{
				UnitId = a_unit.Id;
			}
		}
	}
}
