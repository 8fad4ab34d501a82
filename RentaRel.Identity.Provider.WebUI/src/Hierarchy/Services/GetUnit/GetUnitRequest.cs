using System;
using System.Runtime.Serialization;

namespace Hierarchy.Services.GetUnit
{
	/// <summary>
	/// Obiekt reprezentujący dane przekazywane w celu pobrania obiektu jednostki organizacyjnej.
	/// </summary>
	[DataContract]
	public class GetUnitRequest
	{
		/// <summary>
		/// Identyfikator obiektu jednostki organizacyjnej.
		/// </summary>
		[DataMember(IsRequired = false)]
		public int? Id { get; set; }

		/// <summary>
		/// Unikatowy identyfikator jednostki organizacyjnej.
		/// </summary>
		[DataMember(IsRequired = false)]
		public string PrimaryId { get; set; }

		/// <summary>
		/// Unikatowy identyfikator uniwersalny (GUID) jednostki organizacyjnej.
		/// </summary>
		[DataMember( IsRequired = false )]
		public Guid? UniqueId { get; set; }
	}
}
