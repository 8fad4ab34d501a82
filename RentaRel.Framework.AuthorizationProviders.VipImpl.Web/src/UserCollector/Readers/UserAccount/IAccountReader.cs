using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.UserAccount
{
    /// <summary>
    /// Uzyskiwanie informacji dodatkowych z danych wyciagnietych z tokena
    /// </summary>
    public interface IAccountReader
    {
        /// <summary>
        /// Must be called with the token values before the name properties are read.
        /// </summary>
        void Init(IEnumerable<string> a_accValues);

        string Name { get; }
        string Surname { get; }
        string FirstName { get; }
    }
}
