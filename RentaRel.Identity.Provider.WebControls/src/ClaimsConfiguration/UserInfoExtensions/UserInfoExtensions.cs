/*
 * Returns the keys of the user's ConstraintsApplications map as an int array, or an empty array
 * when the map is null or has no entries; a null user throws ArgumentNullException.
 */
using System;
using System.Linq;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions
{
    public static class UserInfoExtensions
    {
        public static int[] GetConstraintsApplications( UserInfo a_user )
        {
            if( a_user == null ) throw new ArgumentNullException( "a_user" );

            if( a_user.ConstraintsApplications != null && a_user.ConstraintsApplications.Count > 0 )
            {
                return a_user.ConstraintsApplications.Keys.ToArray();

            }

            return new int[] { };
        }
    }
}
