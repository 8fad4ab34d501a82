/*
 * Authorization filter that adds to the standard role and user checks a comma-separated Rights
 * list that the current principal must satisfy.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using RentaRel.Framework.Authorization.Providers.Base;

namespace RentaRel.Framework.Mvc.Filters.Attributes
{
    [AttributeUsage( AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = true )]
    public class PermissionsAttribute : AuthorizeAttribute
    {
        public string Rights { get; set; }

        private string[] rights
        {
            get
            {
                // Splits without trimming, so "A, B" yields "A" and " B"; a null or empty Rights
                // gives no rights.
                return (Rights != null && Rights.Count() > 0) ?
                    Rights.Split( ',' ) : new string[0];
            }
        }

        public override void OnAuthorization( AuthorizationContext filterContext )
        {
            base.OnAuthorization( filterContext );
            
            // Runs after the base check and replaces its result with a 401 when the principal
            // lacks the listed rights.
            if ( rights != null && rights.Count() > 0 
                && !BaseIdentityPrincipal.Current.HasRights( rights ))
            {
                filterContext.Result = new HttpUnauthorizedResult();
            }
        }
    }
}
