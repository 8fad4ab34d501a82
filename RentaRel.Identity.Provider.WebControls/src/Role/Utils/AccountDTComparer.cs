/*
 * Treats two AccountDT instances as equal when their Id values match, so hashed sets and Distinct
 * collapse accounts sharing an Id.
 */
using System.Collections.Generic;
using Role.ServiceLayer;

namespace RentaRel.Identity.Provider.WebControls.Role.Utils
{
	public class AccountDTComparer : IEqualityComparer<AccountDT>
	{
		#region IEqualityComparer<AccountDT> Members

		public bool Equals(AccountDT x, AccountDT y)
		{
			return x.Id.Equals(y.Id);
		}

		public int GetHashCode(AccountDT obj)
		{
			return obj.Id.GetHashCode();
		}

		#endregion
	}
}
