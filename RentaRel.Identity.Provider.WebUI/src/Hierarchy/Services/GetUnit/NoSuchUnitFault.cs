using System.Runtime.Serialization;

namespace Hierarchy.Services.GetUnit
{
	/// <summary>
	/// Fault detail that carries the id of the unit that could not be found.
	/// </summary>
	[DataContract]
	public class NoSuchUnitFault
	{
		/// <summary>
		/// Identyfikator obiektu jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public int Id { get; set; }

		public NoSuchUnitFault( int a_id )
		{
			Id = a_id;
		}
	}
}
