/*
 * Reads only the name, surname and first name from key|value strings. Unlike the Readers.Account
 * reader of the same name, it is not serializable and has no id or address data.
 */
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Units;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.UserAccount
{
    public class DeafultAccountReader : IAccountReader
    {
        #region Implementation of ISynchMapConfFactory

        /// <summary>
        /// Initializing a specific instance from the given attributes.
        /// Each attribute is known of the form: 'key|value'
        /// </summary>
        /// <param name="a_accValues">attributes</param>
        public void Init(IEnumerable<string> a_accValues)
        {
            // A missing key leaves the property null through ?. instead of throwing, and only the
            // text between the first and second pipes is kept.
            Name = a_accValues.ToList().Find(x => x.StartsWith("Name" + "|", StringComparison.CurrentCulture))?.Split('|')[1];
            Surname = a_accValues.ToList().Find(x => x.StartsWith("Surname" + "|", StringComparison.CurrentCulture))?.Split('|')[1];
            FirstName = a_accValues.ToList().Find(x => x.StartsWith("FirstName" + "|", StringComparison.CurrentCulture))?.Split('|')[1];
        }

        #endregion

        #region Implementation of IAccountReader

        public string Name { get; private set; }
        public string Surname { get; private set; }
        public string FirstName { get; private set; }

        #endregion
    }
}
