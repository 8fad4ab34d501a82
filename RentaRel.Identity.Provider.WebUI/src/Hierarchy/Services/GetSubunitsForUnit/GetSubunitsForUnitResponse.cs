/*
 * Serializable response that wraps one HierarchyItemDT. The constructor stores the given item
 * unchanged, so a null item gives a null HierarchyItem.
 */
using System.Runtime.Serialization;
using HierarchyTree.ServiceLayer.DataTransfer;

namespace Hierarchy.Services.GetSubunitsForUnit
{
	/// <summary>
	///  Obiekt reprezentujący listę jednostek organizacyjnych.
	/// </summary>
	[DataContract]
	public class GetSubunitsForUnitResponse
	{
		[DataMember]
		public HierarchyItemDT HierarchyItem { get; set; }

		public GetSubunitsForUnitResponse(HierarchyItemDT a_item)
		{
			HierarchyItem = a_item;
		}
	}
}
