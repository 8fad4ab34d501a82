using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Profile
{
    /// <summary>
    /// Uzyskiwanie informacji dodatkowych z danych wyciagnietych z tokena
    /// </summary>
    public interface IProfileReader
    {
        /// <summary>
        /// Must be called with the token values before Id is read.
        /// </summary>
        void Init(IEnumerable<string> a_accValues);
        int Id { get; }
    }
}
