using System.Runtime.Serialization;
using Hierarchy.ServiceLayer;

namespace Hierarchy.Services.GetHierarchiesForUnit
{
	/// <summary>
	/// Obiekt reprezentujący dane przekazywane przez klienta, w celu pobrania listy hierarchii dla jednostki organizacyjnej.
	/// </summary>
	[DataContract]
	public class GetHierarchiesForUnitRequest
	{
		/// <summary>
		/// Zwraca lub ustawia identyfikator jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public int UnitId { get; set; }
	}
}
