/*
 * Produces claims for a system account. It looks the account up by logon name through the service
 * layer resolved from ObjectBuilder, maps the result to the service reference's SystemAccountDT
 * with AutoMapper, and has SystemAccountWriter turn it into claims.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider
{
    using System.Collections.Generic;
    using System.Configuration.Provider;
    using AutoMapper;
    using Account.ServiceLayer.Interfaces;
    using STS;
    using VIPClaimProvider.AccountServiceReference;
    using Writers.Account;

    public class SystemAccountClaimProvider : ProviderBase, IClaimProvider
    {
        public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_AccountLogOn, int? a_nProfileId)
        {
            var mapper = new Mapper(RentaRel.Framework.ObjectBuilder.GetInstance<MapperConfiguration>());
            var systemAccountApi = RentaRel.Framework.ObjectBuilder.GetInstance<ISystemAccountServiceLayer>().GetAccountByName_WCF(a_AccountLogOn);
            var account = mapper.Map<SystemAccountDT>(systemAccountApi);

            return new SystemAccountWriter().GetClaims(account);
        }
    }
}
