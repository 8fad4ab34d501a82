/*
 * Fills a unit reader from key|value strings, taking the id, name, primary and secondary ids and a
 * GUID. Each key uses the first entry that starts with it plus a pipe, and missing keys leave the
 * property at its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Units
{
    [Serializable]
    public class DeafultUnitReader : IUnitReader
    {
        #region Implementation of ISynchMapConfFactory

        /// <summary>
        /// Initializing a specific instance from the given attributes.
        /// Each attribute is known of the form: 'key|value'
        /// </summary>
        /// <param name="a_accValues">attributes</param>
        public void Init(IEnumerable<string> a_accValues)
        {
            // Prefix matching includes the pipe, so Id| never picks up PrimaryId| or SecondaryId|
            // entries. A non-numeric Id throws FormatException.
            string value = a_accValues.ToList().Find(x => x.StartsWith("Id" + "|", StringComparison.CurrentCulture));
            if (value != null)
                Id = Convert.ToInt32(value.Split('|')[1]);

            value = a_accValues.ToList().Find(x => x.StartsWith("Name" + "|", StringComparison.CurrentCulture));
            if (value != null)
                Name = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("PrimaryId" + "|", StringComparison.CurrentCulture));
            if (value != null)
                PrimaryId = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("SecondaryId" + "|", StringComparison.CurrentCulture));
            if (value != null)
                SecondaryId = value.Split('|')[1];

            value = a_accValues.ToList().Find(x => x.StartsWith("UniqueId" + "|", StringComparison.CurrentCulture));
            // new Guid throws FormatException for a value that is not in a recognised GUID format,
            // so a bad UniqueId fails Init after the earlier fields are already set.
            if (value != null)
                UniqueId = new Guid(value.Split('|')[1]);

        }

        #endregion

        #region Implementation of IUnitReader

        public int Id { get; internal set; }
        public string Name { get; internal set; }
        public string PrimaryId { get; internal set; }
        public string SecondaryId { get; internal set; }
        public Guid UniqueId { get; internal set; }

        #endregion
    }
}
