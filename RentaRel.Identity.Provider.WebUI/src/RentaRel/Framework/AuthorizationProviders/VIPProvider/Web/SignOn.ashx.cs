/*
 * Entry handler for single sign-on posts, which dispatches on the posted fields. A post with
 * TokenContent is checked against the first configured response certificate, then transferred to
 * the change-password or change-unit page according to REDIRECT_MODE. A post with SAMLRequest is
 * schema-validated and transferred to LogOn with the parsed query string and relay state. Every
 * rejected input ends in a RequestTokenException carrying an error code.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding.Post;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider.CertificateHandlers;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Errors;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response.Readers;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response.Readers.Profile;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web
{
    public class SignOn : BaseHandler
    {
        /// <summary>
        /// Set by ValidateRequest and its schema callback during the request and reported when
        /// validation fails. A new handler per request keeps it from carrying over.
        /// </summary>
        public String ErrorCode { get; set; }

        public override void ProcessRequest(HttpContext a_context)
        {
            PostBindingParser parser = new PostBindingParser(a_context);

            if (parser.Data.ContainsKey("TokenContent"))
            {
                // Only the first configured application certificate entry is used, and First
                // throws when none is configured.
                String path = CertificatesForApplicationManager.CertForAppSettings.First().ResponseCertPrivatePath;
                String password = CertificatesForApplicationManager.CertForAppSettings.First().ResponseCertPrivatePassword;
                String tokenContent = parser.Data["TokenContent"];

                if (!TokenValidator.ValidateToken(tokenContent, path, password))
                {
                    HandleRequestTokenException(ErrorCodes.SAMLRequestTokenHasWrongFormat);
                    return;
                }

                // Server.Transfer ends the request, so a CHANGE_PASSWORD post never reaches the
                // CHANGE_UNIT check. Any other mode value falls through, and the handler returns
                // without writing anything.
                if (parser.Data["REDIRECT_MODE"] == "CHANGE_PASSWORD")
                    InitChangePassword();

                if (parser.Data["REDIRECT_MODE"] == "CHANGE_UNIT")
                {
                    IReader iReader = new SimpleProfileReader();

                    // CurrentProfile may hold several comma-separated ids, such as "3,5", and the
                    // split list goes to SimpleProfileReader. When the claim is empty, Init is
                    // skipped and iReader.Id is used as it stands.
                    String profileIds = SecurityToken.CreateRequestedSecurityToken(tokenContent).Claims["CurrentProfile"];

                    if (!String.IsNullOrEmpty(profileIds))
                        iReader.Init(profileIds.Split(','));

                    InitChangeUnit(parser.Data["IdentityUrl"],
                                   PostRequestParser.GetApplicationId(parser.Data["IdentityUrl"]),
                                   PostRequestParser.GetApplicationChangeProfileThemeName(parser.Data["IdentityUrl"]),
                                   iReader.Id.ToString());
                }
            }
            else if (parser.Data.ContainsKey("SAMLRequest"))
            {
                // A SAMLRequest field that is present but null gets code "01", the same code as a
                // post with neither field.
                if (parser.Data["SAMLRequest"] == null)
                    HandleRequestTokenException("01");
                else
                {
                    if (ValidateRequest(parser.Data["SAMLRequest"]))
                    {
                        // Server.Transfer inside InitAuthentication ends the request with
                        // ThreadAbortException. Catching it here keeps that normal exit from being
                        // logged and turned into code "03", and the runtime re-raises it after the
                        // catch.
                        try
                        {
                            PostRequestParser requestParser = new PostRequestParser(parser.Data["SAMLRequest"]);
                            InitAuthentication(requestParser.StsInitData(), requestParser.RelayState);

                        }
                        catch (System.Threading.ThreadAbortException)
                        {
                        }
                        catch (Exception ex)
                        {
                            // Any other failure while parsing the request or transferring is
                            // logged in full and reported as code "03".
                            Logger.LogError(ex.ToString());

                            HandleRequestTokenException("03");
                            return;
                        }
                    }
                    else
                    {
                        // ErrorCode holds whatever ValidateRequest or its schema callback last
                        // set.
                        HandleRequestTokenException(ErrorCode);
                        return;
                    }
                }
            }
            else
                HandleRequestTokenException("01");
        }

        /// <summary>
        /// Loads the SAMLRequest schema from an embedded resource and reads the whole request
        /// through a validating reader. Reading to the end is what triggers validation of every
        /// node.
        /// </summary>
        public override Boolean ValidateRequest(String a_Request)
        {
            Boolean isValidated = true;
            XmlTextReader requestSchemaReader = null;
            XmlReader reader = null;
            XmlReaderSettings settings = new XmlReaderSettings();

            try
            {
                var stream = System.Reflection.Assembly.GetExecutingAssembly()
                                                       .GetManifestResourceStream("RentaRel.Identity.Provider.WebUI.MAIS.Logic.Tokens.Schemas.SAMLRequest.xsd");

                // A missing resource throws NotSupportedException, which is not caught here, so it
                // escapes both ValidateRequest and ProcessRequest.
                if (stream == null)
                    throw new NotSupportedException("Nie odnaleziono schemy SAMLRequest.xsd");

                requestSchemaReader = new XmlTextReader(stream);

                // The reader settings get no ValidationEventHandler, so schema violations in the
                // request surface as XmlSchemaValidationException and are caught below. The
                // handler passed to XmlSchema.Read sees only problems in the schema itself.
                settings.Schemas.Add(System.Xml.Schema.XmlSchema.Read(requestSchemaReader, new System.Xml.Schema.ValidationEventHandler(ValidationError)));
                settings.ValidationType = ValidationType.Schema;

                reader = XmlReader.Create(new System.IO.StringReader(a_Request), settings);

                while (reader.Read()) ;
            }
            catch (System.Xml.Schema.XmlSchemaValidationException)
            {
                // Both schema violations and malformed XML return false with the wrong-format
                // code; otherwise isValidated stays true.
                isValidated = false;
                ErrorCode = ErrorCodes.SAMLRequestTokenHasWrongFormat;
            }
            catch (XmlException)
            {
                isValidated = false;
                ErrorCode = ErrorCodes.SAMLRequestTokenHasWrongFormat;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return isValidated;
        }

        private void ValidationError(Object a_sender, System.Xml.Schema.ValidationEventArgs a_args)
        {
            // This callback only sets ErrorCode to "02" and does not change the value
            // ValidateRequest returns.
            ErrorCode = "02";
        }

        private static void InitAuthentication(String a_QueryString, String a_RelayState)
        {
            // LogOn parses AppId and AppUrl from this query string and throws when AppUrl is
            // missing.
            HttpContext.Current.Server.Transfer(string.Format("LogOn.aspx?{0}&RelayState={1}", a_QueryString, a_RelayState));
        }

        private static void InitChangePassword()
        {
            HttpContext.Current.Server.Transfer("Pages/Account/ChangePassword.aspx");
        }

        private static void InitChangeUnit(String a_appUrl, String a_appId, String a_appThemeName,String a_initialProfileId)
        {
            // Each value is URL-encoded, so an application URL with its own query string stays a
            // single parameter. ChangeUnit takes its theme from AppTheme through VPBasePage.
            HttpContext.Current.Server.Transfer(string.Format("ChangeUnit.aspx?AppUrl={0}&AppId={1}&AppTheme={2}&InitialProfileId={3}",
                                                 HttpUtility.UrlEncode(a_appUrl), HttpUtility.UrlEncode(a_appId),
                                                 HttpUtility.UrlEncode(a_appThemeName), HttpUtility.UrlEncode(a_initialProfileId)));
        }

        public static void HandleRequestTokenException(String a_ErrorCode)
        {
            // Never returns normally, so the return statements after calls to this method are not
            // reached.
            throw new RequestTokenException(a_ErrorCode);
        }
    }
}
