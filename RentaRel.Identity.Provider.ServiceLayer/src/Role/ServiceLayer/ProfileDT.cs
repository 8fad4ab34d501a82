/*
 * Copies a profile's scalar fields into a serializable transfer object and wraps its application
 * and account in their own transfer objects.
 */
using System;
using System.Runtime.Serialization;
using Vip.DomainModel.Role;


namespace Role.ServiceLayer
{
    [DataContract]
    public class ProfileDT
    {
        public ProfileDT(Profile a_profile)
        {
            this.Id = a_profile.Id;
            this.Name = a_profile.Name;
            this.Description = a_profile.Description;
            this.ActiveFrom = a_profile.ActiveFrom;
            this.ActiveTo = a_profile.ActiveTo;
            this.ProfileType = a_profile.ProfileType;

            // ApplicationDT needs a non-null application, while AccountDT accepts null and yields
            // an empty object.
            this.Application = new ApplicationDT(a_profile.Application);
            this.Account = new AccountDT(a_profile.Account);
        }

        [DataMember]
        public int Id { get; protected set; }

        [DataMember]
        public string Name { get; protected set; }

        [DataMember]
        public string Description { get; protected set; }

        [DataMember]
        public DateTime ActiveFrom { get; protected set; }

        [DataMember]
        public DateTime? ActiveTo { get; protected set; }

        [DataMember]
        public ProfileType ProfileType { get; protected set; }

        /// <summary>
        /// Application and Account have no DataMember, so data contract serialization leaves them
        /// out.
        /// </summary>
        public ApplicationDT Application { get; protected set; }

        public AccountDT Account { get; protected set; }

    }
}
