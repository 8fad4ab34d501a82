/*
 * Builds a display summary of one account: its names, login and primary id, then, for each
 * application of the account, its name, main profile name and role symbols. All data is fetched in
 * the constructor through services resolved from ObjectBuilder. The results are stored in plain
 * properties, with applications kept as an ArrayList of UserApplicationInfo objects.
 */
using System.Collections;
using System.Collections.Generic;

using Account.ServiceLayer;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using ApplicationDT = Account.ServiceLayer.ApplicationDT;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;


namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    public class UserInfo
    {

        public string Name { get; set; }

        public string FirstName { get; set; }

        public string Login { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// Set to a new list by the constructor, so it is empty rather than null when the account
        /// has no applications.
        /// </summary>
        public ArrayList Applications { get; set; }

        /// <summary>
        /// Podaje  serwis operuj¹cy na u¿ytkownnikach 
        /// </summary>
        private static IUserAccountServiceLayer AccService
        {
            get
            {
                return (RentaRel.Framework.ObjectBuilder.GetInstance<IUserAccountServiceLayer>());
            }
        }

        /// <summary>
        /// Podaje  serwis operujący na aplikacjach
        /// </summary>
        private static IApplicationServiceLayer AppService
        {
            get
            {
                return (RentaRel.Framework.ObjectBuilder.GetInstance<IApplicationServiceLayer>());
            }
        }

        /// <summary>
        /// Podaje  serwis operujący na profilach
        /// </summary>
        public static IProfileServices ProfService
        {
            get
            {
                return (RentaRel.Framework.ObjectBuilder.GetInstance<IProfileServices>());
            }
        }

        /// <summary>
        /// Podaje  serwis operujący na rolach
        /// </summary>
        public static IRoleServices RoleService
        {
            get
            {
                return (RentaRel.Framework.ObjectBuilder.GetInstance<IRoleServices>());
            }
        }

        public UserInfo(int a_userId) 
        {
            #region Wype³nienie informacji identyfikuj¹cych konto

            // When the account is not found, Name, FirstName, Login and UserId stay null, and the
            // null Login is then used for each primary profile lookup.
            UserAccountDT user = AccService.GetAccountById(a_userId);
            if (user != null)
            {
                Name = user.Surname;
                FirstName = user.FirstName;
                Login = user.Name;
                UserId = user.PrimaryId;
            }

            #endregion

            #region Wype³nienie informacji o aplikacjach

            IEnumerable<ApplicationDT> applications;
            int appCount;

            //Pobranie aplikacji
            applications = AppService.GetApplicationsForUser(a_userId,
                                    null,
                                    0,
                                    50,
                                    "",
                                    false, out appCount);


            // The call above uses the same argument layout as the page-size-1 call in
            // UserApplication, so at most 50 applications are listed here.
            Applications = new ArrayList();
            if (applications != null && appCount > 0)
                foreach (ApplicationDT app in applications)
                {
                    UserApplicationInfo userApp = new UserApplicationInfo();
                    userApp.ApplicationName = app.Name;

                    //Pobranie Profilu g³ównego u¿ytkownika
                    ProfileDT profile = ProfService.FindPrimaryProfile_WCF(Login, app.Id);
                    // Without a primary profile the entry gets the None text and Roles stays null.
                    if (profile != null)
                    {
                        userApp.MainProfile = profile.Name;

                        //POdbranie list roli
                        int rolesCount = 0;
                        IEnumerable<RoleDT> roles = RoleService.GetActivedInProfile(profile.Id, 0, "", true, 50, out rolesCount);
                        // Roles is created only when at least one active role comes back, so
                        // readers of an entry have to handle a null list.
                        if (roles != null && rolesCount > 0)
                        {
                            userApp.Roles = new ArrayList();
                            foreach (RoleDT role in roles)
                            {
                                // Only the role symbol is kept, not the whole RoleDT.
                                userApp.Roles.Add(role.Symbol);
                            }
                        }
                    }
                    else
                        userApp.MainProfile = PolishResources.None;

                    Applications.Add(userApp);
                }

            #endregion
        }


    }
}
