using System.Collections.Generic;
using System.Runtime.Serialization;
using Hierarchy.ServiceLayer;

namespace Hierarchy.Services.CreateUnit
{
	/// <summary>
	///  Obiekt reprezentujący wynik utworzenia jednostki organizacyjnej.
	/// </summary>
	[DataContract]
	public class CreateUnitResponse
	{
		/// <summary>
		/// Parametr mówiący czy utworzenie obiektu skończyło się powodzeniem.
		/// </summary>
		[DataMember]
		public bool Success { get; set; }

		/// <summary>
		/// Obiekt przechowujący dane utworzonej jednostki organizacyjnej.
		/// </summary>
		[DataMember]
		public UnitDT Unit { get; set; }

		/// <summary>
		/// Lista wiadomości błędów wystąpiących podczas operacji.
		/// </summary>
		[DataMember]
		public List<string> ErrorMessages { get; private set; }

		public CreateUnitResponse()
		{
			// The list is created here and its setter is private, so callers add messages to it
			// and never find it null.
			ErrorMessages = new List<string>();
		}
	}
}
