/*
 * Four notification kinds; Alert is zero, so it is the default value.
 */
using System.Web;

namespace RentaRel.Framework.Web.Core.Configuration
{
    public enum BrowserInfoNotification
    {
        Alert,
        Dialog,
        Redirect,
        Nothing

    }


}
