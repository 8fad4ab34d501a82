/*
 * Contact address of an account, changed only through Update, which overwrites all six fields at
 * once, so any argument passed as null clears that field.
 */
namespace Vip.DomainModel.Account
{
    public class Address
    {
        public virtual string City { get; protected set; }
        public virtual string Email { get; protected set; }
        public virtual int Id { get; protected set; }
        public virtual string PhoneNumber { get; protected set; }
        public virtual string Street { get; protected set; }
        public virtual string StreetNo { get; protected set; }
        public virtual string ZipCode { get; protected set; }

        /// <summary>
        /// Argument order (city, zip code, street, number, phone, email) differs from the property
        /// order, so positional calls must follow this signature.
        /// </summary>
        public void Update(string a_city, string a_zipCode, string a_street, string a_streetNo, string a_phoneNumber, string a_email)
        {
            City = a_city;
            ZipCode = a_zipCode;
            Street = a_street;
            StreetNo = a_streetNo;
            PhoneNumber = a_phoneNumber;
            Email = a_email;
        }

        public Address() { }
    }
}
