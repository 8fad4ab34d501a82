using System.Runtime.Serialization;

namespace Hierarchy.Services.GetWorkplaceForAccount
{
	/// <summary>
	///  Request stanowiska dla konkretnej osoby.
	/// </summary>
	[DataContract]
	public class GetWorkplaceForAccountRequest
	{
		/// <summary>
		/// Nazwa użytkownika domenowego, dla którego trzeba odnaleźć jednostkę.
		/// </summary>
		[DataMember]
		public string AccountName { get; set; }

		/// <summary>
		/// Identyfikator zakresu, w którym szukamy profilu.
		/// </summary>
		[DataMember]
		public int HierarchyId { get; set; }

	}
}
