using System;
using System.Runtime.Serialization;

namespace Hierarchy.Services.GetAccountsForWorkplace
{
	/// <summary>
	/// The unit can be named by id, code or GUID, each of them optional. HierarchyId is a plain
	/// int, so if it is left out it arrives as zero.
	/// </summary>
	[DataContract]
	public class GetAccountsForWorkplaceRequest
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
