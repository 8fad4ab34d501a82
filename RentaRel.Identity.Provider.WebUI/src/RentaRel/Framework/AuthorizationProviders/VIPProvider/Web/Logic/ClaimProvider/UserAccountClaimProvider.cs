/*
 * Produces claims for a user account. It fetches the account by logon name from the user account
 * service layer, maps it to the service reference's account type, and passes it to
 * UserAccountWriter.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider
{
    using System.Collections.Generic;
    using AutoMapper;
    using Account.ServiceLayer;
    using Account.ServiceLayer.Interfaces;
    using STS;
    using VIPClaimProvider.AccountServiceReference;
    using RentaRel.Framework;
    using Writers.Account;

    /// <summary>
    /// <see cref="IClaimProvider" />
    /// </summary>
    public class UserAccountClaimProvider : IClaimProvider
    {
        public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_UserLogOn, int? a_nProfileId)
        {
            var mapper = new Mapper(ObjectBuilder.GetInstance<MapperConfiguration>());

            // The source and target types are both named UserAccountDT, so the generic arguments
            // spell out the namespaces to select the right mapping.
            var account = mapper.Map<Account.ServiceLayer.UserAccountDT, VIPClaimProvider.AccountServiceReference.UserAccountDT>(ObjectBuilder.GetInstance<IUserAccountServiceLayer>()
                .GetAccountByName(a_UserLogOn));
            return new UserAccountWriter().GetClaims(account);
        }
    }
}
