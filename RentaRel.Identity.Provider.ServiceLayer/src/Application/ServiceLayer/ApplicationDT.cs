/*
 * Carries an application's active and published flags, description, id and name as a data
 * contract. The parameterless constructor leaves callers to fill the properties, and the other
 * copies the five values from a domain Application object.
 */
using System.Runtime.Serialization;

namespace Application.ServiceLayer
{
    [DataContract]
    public class ApplicationDT
    {
        [DataMember]
        public bool Active { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Published { get; set; }

        public ApplicationDT()
        {
        }

        public ApplicationDT(Vip.DomainModel.Application.Application a_application)
        {
            this.Active = a_application.Active;
            this.Description = a_application.Description;
            this.Id = a_application.Id;
            this.Name = a_application.Name;
            this.Published = a_application.Published;
        }
    }    
}
