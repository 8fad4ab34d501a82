using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Hierarchy.ServiceLayer;

namespace Hierarchy.Services.GetHierarchiesForUnit
{
	/// <summary>
	/// Obiekt reprezentujący_listę_hierarchii.
	/// </summary>
	[DataContract]
	public class GetHierarchiesForPersonResponse
	{
		/// <summary>
		///  Zwraca lub ustawia listę hierarchii.
		/// </summary>
		[DataMember]
		public List<int> HierarchyIDs { get; set; }

		/// <summary>
		/// Tworzy instancję obiektu GetHierarchiesForPersonResponse
		/// </summary>
		public GetHierarchiesForPersonResponse( IEnumerable<HierarchyDT> a_hierarchies )
		{
			// Only the ids are sent. A null sequence throws here, an empty one gives an empty
			// list, and duplicate ids are kept.
			HierarchyIDs = a_hierarchies.Select( a_x => a_x.Id ).ToList();
		}
	}
}
