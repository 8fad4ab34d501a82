/*
 * Response holding one flag, set from the constructor argument. Its protected setter keeps code
 * outside the class and its subclasses from changing it.
 */
using System.Runtime.Serialization;
using ProfileToHierarchy.ServiceLayer.DataTransfer;

namespace ProfileToHierarchy.Services.GetUnitForProfile
{
	[DataContract]
	public class UpdateUnitForProfileResponse
	{
		[DataMember]
		public bool IsUpdated { get; protected set; }

		public UpdateUnitForProfileResponse( bool a_bResponse )
		{
			IsUpdated = a_bResponse;
		}
	}
}
