/*
 * Serializable response that wraps the unit GetWorkplaceForAccount finds for an account; the
 * constructor stores it unchanged, including null.
 */
using System.Runtime.Serialization;
using Hierarchy.ServiceLayer;

namespace Hierarchy.Services.GetWorkplaceForAccount
{
	[DataContract]
	public class GetWorkplaceForAccountResponse
	{
		/// <summary>
		/// Jednostka dla spełniającej wymagania klauzuli.
		/// </summary>
		[DataMember]
		public UnitDT WorkPlaceUnit { get; set; }

		public GetWorkplaceForAccountResponse( UnitDT a_unit )
		{
			WorkPlaceUnit = a_unit;
		}
	}
}
