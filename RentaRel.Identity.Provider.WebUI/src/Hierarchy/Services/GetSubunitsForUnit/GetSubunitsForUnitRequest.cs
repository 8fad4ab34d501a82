using System;
using System.Runtime.Serialization;

namespace Hierarchy.Services.GetSubunitsForUnit
{
	/// <summary>
	///  Obiekt reprezentujący dane przekazywane przez klienta w celu pobrania listy jednostek organizacyjnych.
	/// </summary>
	[DataContract]
	public class GetSubunitsForUnitRequest
	{
		/// <summary>
		///  Identyfikator unikatowy hierarchii, w której znajduje się wyszukiwane stanowisko.
		/// </summary>
		[DataMember]
		public int HierarchyId { get; set; }

		/// <summary>
		/// Unikatowy identyfikator jednostki organizacyjnej.
		/// </summary>
		[DataMember(IsRequired = false)]
		public string UnitPrimaryId { get; set; }

		/// <summary>
		/// Identyfikator unikatowy jednostki organizacyjnej.
		/// </summary>
		[DataMember(IsRequired = false)]
		public int? UnitId { get; set; }

		/// <summary>
		/// Unikatowy identyfikator uniwersalny (GUID) jednostki organizacyjnej
		/// </summary>
		[DataMember( IsRequired = false )]
		public Guid? UnitUniqueId { get; set; }
	}
}
