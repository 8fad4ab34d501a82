/*
 * Data contracts for searching applications. The request carries optional filters and paging
 * values, and the response holds the matched applications as a list.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;


namespace Application.Services
{ 
    #region FindApplications
    
    [DataContract]
    public class FindApplicationsRequest
    {
        [DataMember]
        public string NameLike { get; set; }

        [DataMember]
        public bool? IsActive { get; set; }

        [DataMember]
        public bool? IsPublished { get; set; }

        [DataMember]
        public int FirstItemIndex { get; set; }

        /// <summary>
        /// ChunkSize is nullable, unlike FirstItemIndex, so a request may leave it out.
        /// </summary>
        [DataMember]
        public int? ChunkSize { get; set; }
    }
    
    [DataContract]
    public class FindApplicationsResponse
    {
        [DataMember]
        public List<ServiceLayer.ApplicationDT> Applications { get; set; }

        public FindApplicationsResponse(IEnumerable<ServiceLayer.ApplicationDT> a_applications)
        {
            // ToList enumerates the sequence once and gives the serializer a concrete list; a null
            // argument throws here.
            Applications = a_applications.ToList();
        }
    }

    #endregion
}
