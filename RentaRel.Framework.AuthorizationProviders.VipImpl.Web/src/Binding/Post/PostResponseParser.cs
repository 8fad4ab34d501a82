using System;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding.Post
{
    /// <summary>
    /// Odbierający logowanie POST
    /// Może od razu otrzymywać SAMLResponse (może odbierać inne), 
    /// korzysta z SAMLResponseParser z String SAMLResponse i CertificateProvider
    /// Za pomocą SAMLResposeParser parsuje i zwraca claims (SecurityToken)
    /// </summary>
    public class PostResponseParser
    {
        #region Properties

        /// <summary>
        /// Raw response content passed to the parser each time Token is read.
        /// </summary>
        protected string RequestedToken { get; set; }

        #region Inicjalizacja

        private readonly SAMLResponseParser m_parser;

        #endregion

        #endregion

        #region .ctor

        /// <summary>
        /// The response content is kept as given; nothing is parsed until Token is read.
        /// </summary>
        public PostResponseParser(string a_requestedToken)
        {
            RequestedToken = a_requestedToken;
            m_parser = new SAMLResponseParser();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Parses on every read, so repeated reads repeat the work and any parse failure surfaces
        /// here rather than in the constructor.
        /// </summary>
        public SecurityToken Token
        {
            get
            {
                return m_parser.GetClaims(RequestedToken);
            }
        }
        #endregion
    }
}
