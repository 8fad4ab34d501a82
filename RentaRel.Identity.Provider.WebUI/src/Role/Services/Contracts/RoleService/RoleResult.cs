using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService
{
    /// <summary>
    /// Result code of the role operations (the client copy is RentaRel.Framework.AuthorizationProviders.VIPClaimProvider's RoleServiceReference.RoleResult).
    /// </summary>
    [DataContract]
    public enum RoleResult
    {
        [EnumMember] NotSpecified = 0,
        [EnumMember] EmptyName = 1,
        [EnumMember] EmptySymbol = 2,
        [EnumMember] Success = 3,
        [EnumMember] RoleNotFound = 4,
        [EnumMember] RoleIsRelated = 5,
        [EnumMember] SymbolExist = 6,
    }
}
