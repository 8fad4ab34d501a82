/*
 * Holds one claim as a key with its values; TokenService turns each one into a SAML attribute.
 */
using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

public class AttributeClaim
{
	public AttributeClaim(string a_key, IEnumerable<string> a_values)
	{
		Key = a_key;
		Values = a_values;
	}

	public string Key { get; set; }
	public IEnumerable<string> Values { get; set; }
}
