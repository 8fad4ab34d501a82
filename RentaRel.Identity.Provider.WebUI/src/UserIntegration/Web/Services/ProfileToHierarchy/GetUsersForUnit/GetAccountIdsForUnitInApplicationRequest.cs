/*
 * Request contract carrying a unit id and an application id, set only by the constructor or by
 * deserialization through the protected setters.
 */
using System.Runtime.Serialization;

namespace UserIntegration.Web.Services.ProfileToHierarchy.GetUsersForUnit
{
	[DataContract]
	public class GetAccountIdsForUnitInApplicationRequest
	{
		[DataMember]
		public int UnitId { get; protected set; }

		[DataMember]
		public int ApplicationId { get; protected set; }

		public GetAccountIdsForUnitInApplicationRequest(int a_unitId, int a_appId)
		{
			UnitId = a_unitId;
			ApplicationId = a_appId;

		}
	}
}
