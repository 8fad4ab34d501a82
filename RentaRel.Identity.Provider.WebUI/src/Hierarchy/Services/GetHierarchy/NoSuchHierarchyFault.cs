using System.Runtime.Serialization;

namespace Hierarchy.Services.GetHierarchy
{
	/// <summary>
	///  Przekazywany przez błąd FaultCotract 
	/// </summary>
	[DataContract]
	public class NoSuchHierarchyFault
	{
		/// <summary>
		/// Identyfikator unikatowy hierarchii, która nie istniała.
		/// </summary>
		[DataMember]
		public int Id { get; set; }

		/// <summary>
		/// Keeps the requested id so the client can report which hierarchy was missing.
		/// </summary>
		public NoSuchHierarchyFault(int a_id)
		{
			Id = a_id;
		}
	}
}
