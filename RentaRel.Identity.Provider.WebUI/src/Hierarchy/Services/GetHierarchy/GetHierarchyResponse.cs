using System.Runtime.Serialization;
using HierarchyTree.ServiceLayer.DataTransfer;

namespace Hierarchy.Services.GetHierarchy
{
	/// <summary>
	///  Obiekt reprezentujący hierarchię pobraną z BD.
	/// </summary>
	[DataContract]
	public class GetHierarchyResponse
	{
		[DataMember]
		public HierarchyDT Hierarchy { get; set; }

		/// <summary>
		/// The hierarchy type here comes from HierarchyTree.ServiceLayer.DataTransfer, not from
		/// Hierarchy.ServiceLayer.
		/// </summary>
		public GetHierarchyResponse(HierarchyDT a_hierarchy)
		{
			Hierarchy = a_hierarchy;
		}
	}
}
