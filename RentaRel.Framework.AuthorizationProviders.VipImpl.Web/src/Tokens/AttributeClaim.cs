/*
 * Serializable pair of a claim key and its values, fixed after construction. The values sequence
 * is stored as passed, not copied.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens
{
    [Serializable]
    public class AttributeClaim
    {
        public AttributeClaim(string a_key, IEnumerable<string> a_values)
        {
            Key = a_key;
            Values = a_values;
        }

        public string Key { get; private set; }

        public IEnumerable<string> Values { get; private set; }
    }
}
