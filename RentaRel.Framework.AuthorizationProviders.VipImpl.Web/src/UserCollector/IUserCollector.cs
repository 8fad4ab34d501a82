using System;
using System.Collections.Specialized;
using System.Security.Principal;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector
{
    /// <summary>
    /// Stores the signed-in user. Only the five-argument SaveUser is not marked obsolete, so new
    /// implementations and callers should use it; the other overloads stay only for existing code
    /// and produce compiler warnings when called.
    /// </summary>
    public interface IUserCollector
    {
        /// <summary>
        /// Proszę używać wersji SaveUser(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, NameValueCollection a_claims, string a_tokenContent)
        /// </summary>
        /// <param name="a_user">IIdentity użytkownika</param>
        /// <param name="a_claims">Info z tokena przechowywane w NameValueCollection</param>
        [Obsolete("Proszę używać wersji SaveUser(IIdentity, DateTime?, DateTime?, NameValueCollection, string)")]
        void SaveUser(IIdentity a_user, NameValueCollection a_claims);

        /// <summary>
        /// Proszę używać wersji SaveUser(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, NameValueCollection a_claims, string a_tokenContent)
        /// </summary>
        /// <param name="a_user">IIdentity użytkownika</param>
        /// <param name="a_claims">Info z tokena przechowywane w NameValueCollection</param>
        /// <param name="a_tokenContent">treść tokena autoryzacyjnego</param>
        [Obsolete("Proszę używać wersji SaveUser(IIdentity, DateTime?, DateTime?, NameValueCollection, string)")]
        void SaveUser(IIdentity a_user, NameValueCollection a_claims, string a_tokenContent);

        /// <summary>
        /// Proszę używać wersji SaveUser(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, NameValueCollection a_claims, string a_tokenContent)
        /// </summary>
        /// <param name="a_user">IIdentity użytkownika</param>
        /// <param name="a_validFrom">Data uzyskania tokena</param>
        /// <param name="a_validTo">Data expiracji tokena</param>
        /// <param name="a_requestedSecurityTokenContent">treść tokena requestowanego</param>
        /// <param name="a_roleList">Lista ról dostarczonych w tokenie jako XML</param>
        /// <param name="a_accountInfoContent">Lista infomacji o użytkowniku dostarczonych w tokenie jako XML</param>
        [Obsolete("Proszę używać wersji SaveUser(IIdentity, DateTime?, DateTime?, NameValueCollection, string)")]
        void SaveUser(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, string a_requestedSecurityTokenContent, string a_roleList,
                      string a_accountInfoContent);

        /// <summary>
        /// Zapisuje użytkownika (SAML11 i SAML_TOKEN_PROFILE_1_1)
        /// </summary>
        /// <param name="a_user">IIdentity użytkownika</param>
        /// <param name="a_validFrom">Data uzyskania tokena</param>
        /// <param name="a_validTo">Data expiracji tokena</param>
        /// <param name="a_claims">NameValueCollection - lista przekazana przez protokół</param>
        /// <param name="a_tokenContent">treść tokena autoryzacyjnego</param>
        void SaveUser(IIdentity a_user, DateTime? a_validFrom, DateTime? a_validTo, NameValueCollection a_claims, string a_tokenContent);
    }
}
