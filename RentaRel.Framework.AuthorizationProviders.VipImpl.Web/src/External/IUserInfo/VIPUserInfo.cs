/*
 * Exposes the current user's account id and names by casting
 * AuthorizationProviderFactory.CurrentUser to UserInfo. Any missing link in that chain yields
 * null.
 */
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.External.IUserInfo
{
    /// <summary>
    /// Public class that is exposed to user. It allows quering on authorization provsiders data from asp pages
    /// </summary>
    public class VIPUserInfo : VExceptionHandler.UserInfo.IUserInfo
    {
        public int AccountId
        {
            // Returns -1 when there is no UserInfo user or no account info, since the int id
            // itself cannot be null.
            get { return (AuthorizationProviderFactory.CurrentUser as UserInfo)?.AccountInfo?.Id ?? -1; }
        }

        public string AccountName
        {
            get { return (AuthorizationProviderFactory.CurrentUser as UserInfo)?.AccountInfo?.Name; }
        }

        public string FirstName
        {
            get { return (AuthorizationProviderFactory.CurrentUser as UserInfo)?.AccountInfo?.UserAccount?.FirstName; }
        }

        public string LastName
        {
            get { return (AuthorizationProviderFactory.CurrentUser as UserInfo)?.AccountInfo?.UserAccount?.Surname; }
        }
    }
}
