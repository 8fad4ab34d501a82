/*
 * Holds the requesting application's URL and relay state. It is built either from values or by
 * scanning an XmlReader for AppUrl and RelayState elements.
 */
using System;
using System.Xml;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens
{
    public class RequestSimpleToken : IRequestToken
    {
        public Uri IssuedBy { get; set; }

        public String RelayState { get; set; }

        public Boolean IsAuthenticated { get; set; }

        public RequestSimpleToken(Uri a_IssuedBy, String a_RelayState)
        {
            IssuedBy = a_IssuedBy;
            RelayState = a_RelayState;
        }

        public RequestSimpleToken()
        {
        }

        public static RequestSimpleToken Create(Uri a_IssuedBy, String a_RelayState)
        {
            return new RequestSimpleToken(a_IssuedBy, a_RelayState);
        }

        public static RequestSimpleToken CreateFrom(XmlReader a_xr)
        {
            return ProcessRequestSimpleTokenElement(a_xr);
        }

        private static RequestSimpleToken ProcessRequestSimpleTokenElement(XmlReader a_xr)
        {
            // A null reader is rejected before any state is created.
            if (a_xr == null)
                throw new ArgumentNullException("a_xr");

            RequestSimpleToken requestToken = new RequestSimpleToken();

            a_xr.Read();
            // Every node is scanned until EOF. Elements match by local name at any depth, so
            // namespaces and nesting are ignored, and a later duplicate overwrites an earlier one.
            // ReadElementContentAsString already moves past the element, so Read is called only in
            // the else branch. A missing element leaves its property null.
            while (!a_xr.EOF)
            {
                if (a_xr.LocalName == "AppUrl" && a_xr.IsStartElement())
                    requestToken.IssuedBy = new Uri(a_xr.ReadElementContentAsString());

                else if (a_xr.LocalName == "RelayState" && a_xr.IsStartElement())
                    requestToken.RelayState = a_xr.ReadElementContentAsString();

                else
                    a_xr.Read();
            }

            return requestToken;
        }
    }
}
