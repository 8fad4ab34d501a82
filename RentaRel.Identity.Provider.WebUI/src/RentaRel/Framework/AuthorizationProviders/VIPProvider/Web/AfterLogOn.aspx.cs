/*
 * Runs after a successful log-on that arrives through Server.Transfer from a page implementing
 * ILogOnPage. It reads the application id, URL, relay state and account name from PreviousPage and
 * looks up the user's primary profile for that application. It then posts a SAML response back to
 * the application. SAMLResponseGenerator builds the response, and SAMLPostResponseBuilder sends
 * it, using a certificate provider resolved through ObjectBuilder.
 */
using System;
using System.Web.UI;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding.Post;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Protocol;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public partial class AfterLogOn : Page
    {
        protected void Page_Load(Object a_sender, EventArgs a_e)
        {
            // The PreviousPage cast needs a transfer or cross-page post from an ILogOnPage. On a
            // direct request PreviousPage is null and this line throws.
            IProtocolGenerate responseGenerator = new SAMLResponseGenerator(((ILogOnPage)PreviousPage).AppId
                                                                            , ((ILogOnPage)PreviousPage).AccountName
                                                                            , GetProfile(((ILogOnPage)PreviousPage).AppId, ((ILogOnPage)PreviousPage).AccountName)
                                                                            , ObjectBuilder.GetInstance<ICertificateProvider>());
            IBindingBuilder postResponse = new SAMLPostResponseBuilder(((ILogOnPage)PreviousPage).AppUrl
                                                                       , ((ILogOnPage)PreviousPage).RelayState
                                                                       , responseGenerator);
            postResponse.Send(Context);
        }

        #region Metody pomocnicze

        /// <summary>
        /// Returns null when the profile service finds no primary profile for the account and
        /// application, and that null id is passed on to the response generator.
        /// </summary>
        public static Int32? GetProfile(Int32 a_nAppId, String a_strUserLogOn)
        {
            ProfileDT profileDT = ObjectBuilder.GetInstance<IProfileServices>().FindPrimaryProfile_WCF(a_strUserLogOn, a_nAppId);

            return profileDT?.Id;
        }

        #endregion
    }
}
