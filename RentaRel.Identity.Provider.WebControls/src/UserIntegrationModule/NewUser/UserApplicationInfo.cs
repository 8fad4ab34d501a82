using System.Collections;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    /// <summary>
    /// Klasa przechowuj¹ca informacje o aplikacji u¿ytkownika (u¿ywana w interfejsie nawigacyjnym systemu)
    /// </summary>
    public class UserApplicationInfo
    {

        /// <summary>
        /// Filled by UserInfo: the application name, the main profile name or the "None" resource,
        /// and the role symbols.
        /// </summary>
        public string ApplicationName { get; set; }

        public string MainProfile { get; set; }

        /// <summary>
        /// Null when there is no main profile or no active roles, and otherwise a list of role
        /// Symbol strings.
        /// </summary>
        public ArrayList Roles { get; set; }

    }
}
