/*
 * Address of a hierarchy unit whose four fields are set only by the public constructor and cannot
 * be changed from outside afterwards; the protected constructor leaves them null.
 */
namespace Vip.DomainModel.Hierarchy
{
    public class Address
    {
        public virtual string City { get; protected set; }
        public virtual string Street { get; protected set; }
        public virtual string StreetNo { get; protected set; }
        public virtual string ZipCode { get; protected set; }

        protected Address() { }

        public Address(string a_city, string a_street, string a_streetNo, string a_zipCode)
        {
            City = a_city;
            Street = a_street;
            StreetNo = a_streetNo;
            ZipCode = a_zipCode;
        }
    }
}
