/*
 * Reads only a profile id from key|value strings. The first entry starting with Id| supplies it,
 * and Id stays 0 when there is none. A non-numeric value makes Convert.ToInt32 throw, and anything
 * after a second pipe is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Profile
{
    [Serializable]
    public class DefaultProfileReader : IProfileReader
    {
        #region Implementation of ISynchMapConfFactory

        /// <summary>
        /// Initializing a specific instance from the given attributes.
        /// Each attribute is known of the form: 'key|value'
        /// </summary>
        /// <param name="a_accValues">attributes</param>
        public void Init(IEnumerable<string> a_accValues)
        {
            string data = a_accValues.ToList().Find(x => x.StartsWith("Id" + "|", StringComparison.CurrentCulture));
            if (data != null)
                Id = Convert.ToInt32(data.Split('|')[1]);
        }

        #endregion

        #region Implementation of IProfileReader

        public int Id { get; internal set; }

        #endregion
    }
}
