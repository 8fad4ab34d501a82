using System.Runtime.Serialization;

namespace Hierarchy.Services.GetHierarchy
{
	/// <summary>
	///  Obiekt reprezentujący dane przekazywane przez klienta, w celu pobrania hierarchii.
	/// </summary>
	[DataContract]
	public class GetHierarchyRequest
	{
		/// <summary>
		/// Identyfikator hierarchii.
		/// </summary>
		[DataMember]
		public int Id { get; set; }
		
	}
}
