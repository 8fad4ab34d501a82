using System;
using System.Runtime.Serialization;

namespace Hierarchy.Services.UpdateUnit
{
	/// <summary>
	///  Obiekt reprezentujący dane przekazywane w celu modyfikacji obiektu jednostki organizacyjnej.
	/// </summary>
	[DataContract]
	public class UpdateUnitRequest
	{
		/// <summary>
		/// Identyfikator obiektu jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public int Id { get; set; }

		/// <summary>
		/// Nazwa jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Opis jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public string Description { get; set; }

		/// <summary>
		/// Unikatowy identyfikator jednostki organizacyjnej używany w systemach mających dostęp do usług.
		/// </summary>
		[DataMember]
		public string PrimaryId { get; set; }

		/// <summary>
		/// Unikatowy identyfikator jednostki organizacyjnej używany w systemach nie mających dostępu do usług.
		/// </summary>
		[DataMember]
		public string SecondaryId { get; set; }

		/// <summary>
		/// Miasto jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public string City { get; set; }

		/// <summary>
		/// Kod pocztowy jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public string ZipCode { get; set; }

		/// <summary>
		/// Ulica jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public string Street { get; set; }

		/// <summary>
		/// Numer ulicy jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public string StreetNumber { get; set; }

		/// <summary>
		/// Identyfikator unikatowy typu jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public Guid UnitTypeId { get; set; }

	}
}
