/*
 * Holds a postal address of city, street, street number and zip code. The public constructor sets
 * all four at once, and the protected setters leave other code read-only access.
 */
using System;

namespace Hierarchy.DomainModel
{
    public class Address
    {
        #region ctor

        protected Address()
        {
        }

        public Address(String a_city, String a_street, String a_streetNo, String a_zipCode)
        {
            City = a_city;
            Street = a_street;
            StreetNo = a_streetNo;
            ZipCode = a_zipCode;
        }

        #endregion

        public virtual String City { get; protected set; }

        public virtual String Street { get; protected set; }

        public virtual String StreetNo { get; protected set; }

        public virtual String ZipCode { get; protected set; }
    }
}
