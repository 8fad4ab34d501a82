using System.Runtime.Serialization;

namespace Hierarchy.Services.GetHierarchiesForUnit
{
	/// <summary>
	/// Obiekt reprezentujący dane przekazywane przez klienta, w celu pobrania listy hierarchii dla osoby
	/// </summary>
	[DataContract]
	public class GetHierarchiesForPersonRequest
	{
		/// <summary>
		/// Zwraca lub ustawia nazwę osoby.
		/// </summary>
		[DataMember]
		public string AccountName { get; set; }
	}
}
