using System.Collections.Generic;
using System.Runtime.Serialization;
using Hierarchy.ServiceLayer;

namespace Hierarchy.Services.UpdateUnit
{
	/// <summary>
	///  Obiekt reprezentujący wynik modyfikacji jednostki organizacyjnej.
	/// </summary>
	[DataContract]
	public class UpdateUnitResponse
	{
		/// <summary>
		/// Parametr mówiący czy modyfikowanie danych obiektu skończyło się powodzeniem.
		/// </summary>
		[DataMember]
		public bool Success { get; set; }

		/// <summary>
		/// Obiekt przechowujący dane zmienionej jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public UnitDT Unit { get; set; }

		/// <summary>
		/// Lista wiadomości błędów wystąpiących podczas operacji.
		/// </summary>
		[DataMember]
		public List<string> ErrorMessages { get; private set; }

		public UpdateUnitResponse()
		{
			// The list is created here and its setter is private, so callers add messages to it
			// and never find it null.
			ErrorMessages = new List<string>();
		}
	}
}
