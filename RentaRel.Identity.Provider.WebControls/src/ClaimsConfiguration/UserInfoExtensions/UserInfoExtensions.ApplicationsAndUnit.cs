/*
 * Adds lookups to UserInfo that the claim strategies use: the applications available to the user's
 * account, the subset a local application editor is restricted to, and the unit of the user's
 * primary profile for an application. The service implementations are resolved through
 * ObjectBuilder on each call.
 */
using System.Collections.Generic;
using System.Linq;
using Account.ServiceLayer;
using ProfileToHierarchy.ServiceLayer.DataTransfer;
using ApplicationDT = Account.ServiceLayer.ApplicationDT;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;

public static class UserInfoExtensions
{
    private const int VIP_ID = 1;   //VIP id
    private const string VIP_APP_LCL_EDT = "VIP_APP_LCL_EDT";  //Vip application local editor

    public static IEnumerable<ApplicationDT> GetApplications(this UserInfo a_userInfo)
    {
        int total;
        // Passes null for every filter argument and discards the total count.
        return ObjectBuilder.GetInstance<IApplicationServiceLayer>().GetApplicationsForUser(a_userInfo.AccountInfo.Id, null, null, null, null, null, out total);
    }

    public static int[] GetConstraintsApplications(this UserInfo a_userInfo)
    {
        if(a_userInfo.IsInRole(VIP_APP_LCL_EDT))
        {
            // Application ID 1 is left out of the list; users lacking the role get an empty array
            // rather than null.
            return GetApplications(a_userInfo).Where(app => app.Id != VIP_ID).Select(app => app.Id).ToArray();
        }
        return new int[0];
    }

    public static int? GetUserUnit(this UserInfo a_userInfo, int a_app)
    {
        var UserProfile = ObjectBuilder.GetInstance<global::ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices>()
            .GetPrimaryAccountProfile(a_userInfo.AccountInfo.Name, a_app);
        // Returns null when the profile, its unit link or the unit is absent.
        if(UserProfile != null && UserProfile.Profile2Unit != null && UserProfile.Profile2Unit.Unit != null)
        {
            return UserProfile.Profile2Unit.Unit.Id;
        }

        return null;
    }

}
