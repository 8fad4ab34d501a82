/*
 * Request and response contracts that carry a profile id and a unit id through
 * DataContractSerializer. The Name and Namespace in each attribute must match the XML the service
 * uses, or members will not bind. IExtensibleDataObject keeps any members this side does not
 * declare in ExtensionData, so they survive a round trip.
 */
using System;
using System.Runtime.Serialization;

namespace Hierarchy.ServiceLayer.ProfileToHierarchyService
{
    // The client side of the GetUnitForProfile and GetUnitForUser messages of RentaRel.Identity.Provider.WebUI's ProfileToHierarchy service.

    [DataContract(Name = "GetUnitForProfileRequest", Namespace = "http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    [Serializable]
    public class GetUnitForProfileRequest : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Not nullable, so an unset id is sent as 0.
        /// </summary>
        [DataMember]
        public int ProfileId { get; set; }
    }

    [DataContract(Name = "GetUnitForProfileResponse", Namespace = "http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForProfile")]
    [Serializable]
    public class GetUnitForProfileResponse : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Nullable, so a response can carry no unit at all.
        /// </summary>
        [DataMember]
        public int? UnitId { get; set; }
    }

    [DataContract(Name = "GetUnitForUserResponse", Namespace = "http://schemas.datacontract.org/2004/07/ProfileToHierarchy.Services.GetUnitForUser")]
    [Serializable]
    public class GetUnitForUserResponse : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Nullable here too, so a reply for a user may carry no unit.
        /// </summary>
        [DataMember]
        public int? UnitId { get; set; }
    }
}
