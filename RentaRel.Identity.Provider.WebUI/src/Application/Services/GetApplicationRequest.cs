/*
 * Carries an application name for an application lookup.
 */
using System.Runtime.Serialization;
using Application.ServiceLayer;



namespace Application.Services
{
    [DataContract]
    public class GetApplicationRequest
    {
        [DataMember]
        public string Name{get;set;}
    }


}
