using System;
using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Units
{
    /// <summary>
    /// Uzyskiwanie informacji dodatkowych z danych wyciagnietych z tokena
    /// </summary>
    public interface IUnitReader
    {
        /// <summary>
        /// Must be called with the token values before any unit property is read.
        /// </summary>
        void Init(IEnumerable<string> a_accValues);

        int Id { get; }
        string Name { get; }
        /// <summary>
        /// Two separate identifiers besides the numeric Id and the Guid.
        /// </summary>
        string PrimaryId { get; }
        string SecondaryId { get; }
        Guid UniqueId { get; }
    }
}
