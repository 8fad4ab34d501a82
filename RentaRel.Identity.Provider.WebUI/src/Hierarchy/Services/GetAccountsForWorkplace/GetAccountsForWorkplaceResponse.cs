using System.Collections.Generic;
using System.Runtime.Serialization;
using Hierarchy.ServiceLayer;

namespace Hierarchy.Services.GetAccountsForWorkplace
{
	/// <summary>
	///  Obiekt reprezentujący osoby ze wskazanego stanowiska.
	/// </summary>
	[DataContract]
	public class GetAccountsForWorkplaceResponse
	{
		/// <summary>
		/// Kolekcja zawierająca dane osób.
		/// </summary>
		[DataMember]
		public IEnumerable<PersonDT> Persons { get; set; }

		public GetAccountsForWorkplaceResponse( IEnumerable<PersonDT> a_persons )
		{
			// The sequence is kept as given, so a lazy sequence is only enumerated when the
			// response is serialized.
			Persons = a_persons;
		}
	}
}
