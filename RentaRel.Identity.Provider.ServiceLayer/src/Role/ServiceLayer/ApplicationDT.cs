/*
 * Copies an application's id, name and publish flag into a transfer object. Id has no DataMember,
 * so the data contract serializer leaves it out.
 */
using System.Runtime.Serialization;
using Vip.DomainModel.Application;

namespace Role.ServiceLayer
{
    [DataContract]
    public class ApplicationDT
    {
        public ApplicationDT(Vip.DomainModel.Application.Application a_app)
        {
            Id = a_app.Id;
            Name = a_app.Name;
            Published = a_app.Published;
        }

        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Published { get; set; }
    }
}
