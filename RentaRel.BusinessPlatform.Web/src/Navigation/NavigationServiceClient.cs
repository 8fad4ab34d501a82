using System.ServiceModel;
using System.ServiceModel.Activation;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using System.Web;
using RentaRel.BusinessPlatform.VersionServer.Integration;

namespace RentaRel.BusinessPlatform.Web.Navigation
{
    /// <summary>
    /// Reprezentuje ¼ród³o danych (serwis us³ugi WCF) dla elementów typu NavigationServiceClient 
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, AddressFilterMode = AddressFilterMode.Any)]
    public class NavigationServiceClient : INavigationServiceClient
    {
        /// <summary>
        /// Zwraca link typu: "~/Pages/Documents.aspx?ListId=7dfa7ea9-7a88-413e-a19b-bbae45d79b87_117"
        /// </summary>
        /// <param name="a_navigationParams">Obiekt nawigacyjny</param>
        /// <returns>adres elementu</returns>
        public string SetNavigationParams(EventArgNavigation a_navigationParams, string a_designerUserName, string a_designerWorkspace)
        {
            // The designer context must be set before the link is generated.
            VersionServerContextWebManager.EstablishDesignerContext(a_designerUserName, a_designerWorkspace);

            // The dynamic cast picks the GenerateElementLink overload that matches the runtime
            // type of the navigation data.
            string link = NavigationManager.GenerateElementLink((dynamic)a_navigationParams);

            // Removes every occurrence of the application path and prefixes "~", giving an
            // app-relative link; a site at the root ("/") has no path to remove.
            var applicationPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            if (applicationPath.Length > 0)
                link = link.Replace(applicationPath, string.Empty);

            return "~" + link;
        }
    }
}
