/*
 * Wraps the ApplicationDT returned by an application lookup and sets it through the constructor.
 */
using System.Runtime.Serialization;
using Application.ServiceLayer;

namespace Application.Services
{
    [DataContract]
    public class GetApplicationResponse
    {
        [DataMember]
        public ApplicationDT Application { get; set; }

        public GetApplicationResponse(ApplicationDT a_application)
        {
            Application = a_application;
        }
    }
}
