/*
 * Implements form rights checks. The current user's roles come from the IUserManager registered in
 * ObjectBuilder. A form is allowed when its Right dynamic value resolves to an empty VersionId, or
 * when IRightsClient.CheckRights accepts the resolved id.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.Resources;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Contracts.Implementation
{
    public class FormRights : IFormRights
    {
        /// <summary>
        /// Looks up IUserManager on every access and throws FormException when no instance is
        /// registered.
        /// </summary>
        private string[] UserRoles
        {
            get
            {
                IUserManager userManager = ObjectBuilder.GetInstance<IUserManager>();
                if (userManager != null)
                {
                    return userManager.GetCurrentUserInfo().Roles.ToArray();
                }

                throw new FormException(RentaRel.BusinessPlatform.Forms.Web.Resources.Lang.FormsWeb.AppSingletonNieImplementujeWymaganegoInterfejsuIUserManager);
            }
        }

        /// <summary>
        /// a_formDefinition must implement IRightsConfigurable, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public bool HasRights(IMainForm a_formDefinition, DisplayMode a_mode, WebBaseControl a_mainControl)
        {
            // server-side rights check | neither Action nor Action Bar rights are checked here
            var rightsSet = DynamicValue.GetValueOrDefault(((IRightsConfigurable)a_formDefinition).Right, a_mainControl, default(VersionId));

            // An empty or null rights set allows the form; otherwise the rights client decides
            // based on the set's Id.
            return VersionId.IsNullOrEmpty(rightsSet) || ObjectBuilder.GetInstance<IRightsClient>().CheckRights(rightsSet.Id);
        }

        /// <summary>
        /// Returns the user's role names as a new array on each call.
        /// </summary>
        public string[] CurrentUserRights()
        {
            return UserRoles;
        }
    }
}
