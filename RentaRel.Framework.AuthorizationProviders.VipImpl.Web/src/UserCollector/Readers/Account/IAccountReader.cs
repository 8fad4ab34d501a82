using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Account
{
    /// <summary>
    /// Uzyskiwanie informacji dodatkowych z danych wyciagnietych z tokena
    /// </summary>
    public interface IAccountReader
    {
        /// <summary>
        /// Must be called with the values taken from the token before the properties are read.
        /// </summary>
        void Init(IEnumerable<string> a_accValues);

        string Name { get; }
        int Id { get; }

        /// <summary>
        /// Account details split into a system part and a user part.
        /// </summary>
        SystemAccountInfo SystemAccount { get; }
        UserAccountInfo UserAccount { get; }
    }
}
