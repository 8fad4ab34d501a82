using System;
using System.IO;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;
using RentaRel.Framework.Log;
using JetBrains.Annotations;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework;
using System.Web;

namespace RentaRel.BusinessPlatform.Common.Web.Security
{
    [UsedImplicitly]
    public class ExceptionHandlingSoapExtension : SoapExtension
    {
        #region member variables
        /// <summary>
        /// Resolved once when the type is first used; configuration changes made later are not
        /// picked up.
        /// </summary>
        private static ISecurityWebConfiguration sm_secutityConfig = ObjectBuilder.GetInstance<ISecurityWebConfiguration>();
        public const string DESIGN_MODE = "DESIGN_MODE";

        /// <summary>
        /// Stream z komunikatem wysłanym do klienta.
        /// </summary>
        private Stream m_newStream;
        /// <summary>
        /// Stream odpowiedzialny za połączenie z resztą aplikacji.
        /// </summary>
        private Stream m_oldStream;

        #endregion

        #region public member functions

        /// <summary>
        /// Ustawia stream do przechwytywania komunikatów wysyłanych do klienta.
        /// </summary>
        /// <param name="a_stream"></param>
        /// <returns></returns>
        public override Stream ChainStream(Stream a_stream)
        {
            // The real output stream is kept aside and the handler writes into a buffer instead,
            // so the response can be rewritten before it reaches the client.
            m_oldStream = a_stream;
            m_newStream = new MemoryStream();
            return m_newStream;
        }

        public override object GetInitializer(Type a_serviceType)
        {
            return null;
        }

        public override object GetInitializer(LogicalMethodInfo a_methodInfo, SoapExtensionAttribute a_attribute)
        {
            return null;
        }

        public override void Initialize(object a_initializer)
        {
        }

        /// <summary>
        /// Ustawia odpowiednią wartość elementu "faultstring" w komunikacie wysyłanym do klienta 
        /// w przypadku wystąpienia wyjątku.
        /// </summary>
        /// <param name="a_message">Utożsamia żądanie wywołania web serwisu w formacie SOAP.</param>
        public override void ProcessMessage(SoapMessage a_message)
        {
            switch (a_message.Stage)
            {
                case SoapMessageStage.BeforeDeserialize:
                    // The incoming request must be copied into the buffer and rewound, otherwise
                    // deserialization would read an empty stream.
                    CopyStream(m_oldStream, m_newStream);
                    m_newStream.Position = 0;
                    break;
                case SoapMessageStage.AfterSerialize:
                    if (a_message.Exception != null)
                    {
                        Logger.LogError(CommonWeb.BladUslugiSieciowej, a_message.Exception);

                        if (sm_secutityConfig.SessionAbandonAfterException == ContextBoolean.ContextDependent)
                        {
                            // A missing DESIGN_MODE entry means outside design mode; a method
                            // without session enabled has no session to abandon.
                            if (HttpContext.Current?.Session != null && (bool)(HttpContext.Current.Session[DESIGN_MODE] ?? false) == false)
                            {
                                HttpContext.Current.Session.Abandon();
                            }
                        }
                        else if(sm_secutityConfig.SessionAbandonAfterException == ContextBoolean.True)
                        {
                            HttpContext.Current?.Session?.Abandon();
                        }


                        // In Release mode only the faultstring is replaced with a generic message,
                        // after the full exception has been logged.
                        if (sm_secutityConfig.ErrorLevel == ErrorLevel.Release)
                        {//w przypadku releasu nie zwracany jest komunikat wyjątku w celu uniknięcia narażenia learningu
                            m_newStream.Position = 0;
                            var doc = new XmlDocument();
                            doc.Load(m_newStream);

                            var soapNsmr = new XmlNamespaceManager(doc.NameTable);
                            soapNsmr.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");

                            var faultNode = doc.SelectSingleNode("//soap:Fault", soapNsmr);
                            if (faultNode != null)
                            {
                                var faultStringNode = faultNode.SelectSingleNode("faultstring");
                                if (faultStringNode != null)
                                {
                                    faultStringNode.InnerText = CommonWeb.BladUslugiSieciowej;

                                    XmlWriter writter = new XmlTextWriter(m_oldStream, Encoding.UTF8);
                                    doc.WriteTo(writter);
                                    writter.Flush();
                                    // Returns early because the rewritten document has already
                                    // gone to the client; the buffer copy below would send the
                                    // response a second time.
                                    return;
                                }
                            }
                        }
                    }

                    // Every other response, and any fault without a faultstring, is passed through
                    // unchanged.
                    m_newStream.Position = 0;
                    CopyStream(m_newStream, m_oldStream);
                    break;
            }
        }


        #endregion

        #region private member functions

        /// <summary>
        /// Kopiuje dane z jednego streama do drugiego.
        /// </summary>
        /// <param name="a_from">Strem, z którego należy pobrać dane.</param>
        /// <param name="a_to">Strem, do którego należy wstawić dane.</param>
        private void CopyStream(Stream a_from, Stream a_to)
        {
            // The reader and writer are not disposed, so the underlying streams stay open.
            // WriteLine adds a trailing newline to the copied text.
            TextReader tr = new StreamReader(a_from);
            var tw = new StreamWriter(a_to);
            tw.WriteLine(tr.ReadToEnd());
            tw.Flush();
        }
        #endregion
    }
}
