namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider
{
    using System.Configuration.Provider;

    public partial class SystemUnitOfHierarchyClaimProvider : ProviderBase, ISystemClaimProvider
    {
    }
}
