/*
 * Fills an account reader from a list of key|value strings. It picks out the id and name, a
 * UserAccountInfo with personal and login-date fields, and an optional SystemAccountInfo. Loader
 * uses this type as the default account reader when no configuration is present. Init must run
 * before the properties are read; until then all of them are unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Account
{
    [Serializable]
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
            // Each lookup takes the first entry starting with the key plus a pipe, so Street| does
            // not match StreetNo|5 and Id| does not match PrimaryId|7. Only the text between the
            // first and second pipes is kept, so Name|A|B gives A. A null list throws from ToList,
            // and every lookup enumerates the input again.
            string value = null;

            // A missing Id leaves it at 0; a present but non-numeric or empty value makes
            // Convert.ToInt32 throw FormatException.
            value = a_accValues.ToList().Find(x => x.StartsWith("Id" + "|", StringComparison.CurrentCulture));
            if (value != null)
                Id = Convert.ToInt32(value.Split('|')[1]);

            value = a_accValues.ToList().Find(x => x.StartsWith("Name" + "|", StringComparison.CurrentCulture));
            if (value != null)
                Name = value.Split('|')[1];

            // UserAccount is always created, even when none of its keys are present, so callers
            // get empty fields rather than a null object.
            UserAccount = new UserAccountInfo();

            value = a_accValues.ToList().Find(x => x.StartsWith("FirstName" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.FirstName = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("Surname" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.Surname = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("City" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.City = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("Street" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.Street = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("StreetNo" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.StreetNumber = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("ZipCode" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.ZipCode = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("PrimaryId" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.PrimaryId = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("SecondaryId" + "|", StringComparison.CurrentCulture));
            if (value != null)
                UserAccount.SecondaryId = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("LastSuccessLoggingDate" + "|", StringComparison.CurrentCulture));
            // Date keys with an empty value are skipped and stay null. Other values are parsed
            // with the current culture's date format and throw if they do not parse.
            if (value != null && !string.IsNullOrEmpty(value.Split('|')[1]))
                UserAccount.LastSuccessLoggingDate = Convert.ToDateTime(value.Split('|')[1]);

            value = a_accValues.ToList().Find(x => x.StartsWith("LastFailureLoggingDate" + "|", StringComparison.CurrentCulture));
            if (value != null && !string.IsNullOrEmpty(value.Split('|')[1]))
                UserAccount.LastFailureLoggingDate = Convert.ToDateTime(value.Split('|')[1]);

            value = a_accValues.ToList().Find(x => x.StartsWith("PasswordExpirationDate" + "|", StringComparison.CurrentCulture));
            if (value != null && !string.IsNullOrEmpty(value.Split('|')[1]))
                UserAccount.PasswordExpirationDate = Convert.ToDateTime(value.Split('|')[1]);


            // SystemAccount stays null unless a SystemName entry is present.
            value = a_accValues.ToList().Find(x => x.StartsWith("SystemName" + "|", StringComparison.CurrentCulture));
            if (value != null)
                SystemAccount = new SystemAccountInfo(value.Split('|')[1]);

        }

        #endregion

        #region Implementation of IAccountReader

        public string Name { get; private set; }
        public int Id { get; private set; }
        public SystemAccountInfo SystemAccount { get; private set; }
        public UserAccountInfo UserAccount { get; private set; }

        #endregion
    }

    //Contains the name of the system the user account belongs to
    [Serializable]
    public class SystemAccountInfo
    {
        public SystemAccountInfo(string a_SystemName)
        {
            SystemName = a_SystemName;
        }

        public string SystemName { get; private set; }
    }

    //Contains a data about real user that should be consitent withing all application
    [Serializable]
    public class UserAccountInfo
    {
        /// <summary>
        /// Setters are internal, so only code in this assembly, such as Init, fills these fields.
        /// </summary>
        public string FirstName { get; internal set; }
        public string Surname { get; internal set; }
        public string City { get; internal set; }
        public string Street { get; internal set; }
        public string StreetNumber { get; internal set; }
        public string ZipCode { get; internal set; }
        public string PrimaryId { get; internal set; }
        public string SecondaryId { get; internal set; }
        /// <summary>
        /// Null means the date key was absent or empty.
        /// </summary>
        public DateTime? LastSuccessLoggingDate { get; internal set; }
        public DateTime? LastFailureLoggingDate { get; internal set; }
        public DateTime? PasswordExpirationDate { get; internal set; }
    }
}
