/*
 * Fills Id and Name from strings shaped like "Id|42" and "Name|abc", using the first matching
 * entry for each key. A missing key leaves its property unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response.Readers.Account
{
    public class SimpleAccountReader : IReader
    {

        public void Init(IEnumerable<string> a_accValues)
        {
            String vipVal = null;

            vipVal = a_accValues.ToList().Find(x => x.StartsWith("Id" + "|", StringComparison.CurrentCulture));
            if (vipVal != null)
            {
                // Only the text between the first and second pipe is used, so "Id|42|x" gives 42.
                // A non-numeric part makes Convert.ToInt32 throw.
                Id = Convert.ToInt32(vipVal.Split('|')[1]);
            }

                vipVal = a_accValues.ToList().Find(x => x.StartsWith("Name" + "|", StringComparison.CurrentCulture));
            if (vipVal != null)
            {
                Name = vipVal.Split('|')[1];
            }
        }

        public int Id { get; private set; }
        public string Name { get; internal set; }
    }
}
