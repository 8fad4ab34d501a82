/*
 * Response contract returning account ids as an int array set by the constructor; the array
 * reference is kept, not copied.
 */
using System.Runtime.Serialization;

namespace UserIntegration.Web.Services.ProfileToHierarchy.GetUsersForUnit
{
	[DataContract]
	public class GetAccountIdsForUnitInApplicationResponse
	{
		[DataMember]
		public int[] AccountIds { get; protected set; }

		public GetAccountIdsForUnitInApplicationResponse(int[] a_accountIds)
		{
			AccountIds = a_accountIds;
		}
	}
}
