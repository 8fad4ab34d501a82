using System.Runtime.Serialization;
using Hierarchy.ServiceLayer;

namespace Hierarchy.Services.GetUnit
{
	/// <summary>
	/// Obiekt reprezentujący wynik operacji pobrania jednostki organizacyjnej.
	/// </summary>
	[DataContract]
	public class GetUnitResponse
	{
		/// <summary>
		/// Obiekt przechowujący dane jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public UnitDT Unit { get; set; }

		/// <summary>
		/// GetUnit builds this response only after checking for null, so Unit is never null on that
		/// path.
		/// </summary>
		public GetUnitResponse( UnitDT a_unit )
		{
			Unit = a_unit;
		}
	}
}
