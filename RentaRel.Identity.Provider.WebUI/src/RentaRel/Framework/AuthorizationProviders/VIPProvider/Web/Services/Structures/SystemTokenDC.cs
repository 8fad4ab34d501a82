/*
 * Serializable snapshot of a caller's claims and token expiry, returned by the token parser
 * service. Each claim is reduced to a type name and a string value.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Services.Structures
{
    [DataContract]
    public class SystemTokenDC
    {
        /// <summary>
        /// The setter is private, but DataContractSerializer still fills the property on
        /// deserialization because it is a DataMember.
        /// </summary>
        [DataMember]
        public Collection<ClaimDC> Claims { get; private set; }

        [DataMember]
        public DateTime ExpirationTime { get; set; }

        public SystemTokenDC(Collection<ClaimDC> a_Claims, DateTime a_ExpirationTime)
        {
            Claims = a_Claims;
            ExpirationTime = a_ExpirationTime;
        }
    }

    [DataContract]
    public class ClaimDC
    {
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String Value { get; set; }

        public ClaimDC(String a_Name, String a_Value)
        {
            Name = a_Name;
            Value = a_Value;
        }
    }
}
