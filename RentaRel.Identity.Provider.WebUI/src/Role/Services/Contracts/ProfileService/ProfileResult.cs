/*
 * Defines the result codes of the profile service operations, exchanged over WCF as a DataContract
 * enum.
 */
using System.Runtime.Serialization;

namespace Role.Services.Contracts.ProfileService
{
    /// <summary>
    /// Result code of the profile operations (the client copy is RentaRel.Framework.AuthorizationProviders.VIPClaimProvider's ProfileServiceReference.ProfileResult).
    /// </summary>
    [DataContract]
    public enum ProfileResult
    {
        /// <summary>
        /// WCF serializes EnumMember values by name, so a client copy must keep the same member
        /// names. NotSpecified is the default value, 0.
        /// </summary>
        [EnumMember] NotSpecified = 0,
        [EnumMember] Success = 1,
        [EnumMember] RoleOrProfileNotFound = 2,
        [EnumMember] ProfileNotFound = 3,
        [EnumMember] RenameErrorEmptyName = 4,
        [EnumMember] DateFromLessThan1900 = 5,
        [EnumMember] DateToLessThan1900 = 6,
        [EnumMember] DateToLessThanDateFrom = 7,
        [EnumMember] AccountOrApplicationNotFound = 8,
        [EnumMember] AccountHasOtherPrimaryProfileForAppInPeriod = 9,
    }
}
