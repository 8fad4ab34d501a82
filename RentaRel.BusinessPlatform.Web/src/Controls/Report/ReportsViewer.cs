/*
 * Shows a server-side report in a table with a title row and a remote-mode ReportViewer.
 * CreateChildControls builds the viewer. Page_Load calls EnsureChildControls so the viewer exists
 * before it is configured, and it does the setup only on the first request. That setup reads the
 * report path from the query string, sets the credentials, report path and server URL, and sends
 * every decrypted query pair except ReportPath as a report parameter. It then fills CURRENT_USER
 * and LANGUAGE if the report declares them, and finally runs the SetReportParameters hook.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Reporting.WebForms;
using RentaRel.BusinessPlatform.ReportDesigner.Configuration;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Guts.Settings;
using RentaRel.BusinessPlatform.Web;
using RentaRel.BusinessPlatform.Application.Contracts;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang.Web;
using ReportViewer = Microsoft.Reporting.WebForms.ReportViewer;
using RentaRel.Framework;
using RentaRel.Framework.Mvc.Security;

namespace RentaRel.BusinessPlatform.Web.Controls.Report
{
    /// <summary>
    /// Kontrolka umożliwiająca wyświetlenie raportu.
    /// </summary>
    public class ReportsViewer : VbpBaseControl
    {
        /// <summary>
        /// Kontrolka w której wyswietlany jest raport.
        /// </summary>
        protected ReportViewer ReportViewer;

        /// <summary>  
        /// Metoda umożliwiająca swobodne ustawienie parametrów raportu 
        /// </summary>
        protected virtual void SetReportParameters()
        {
        }

        /// <summary>
        /// Ustawianie podstawowych parametrów
        /// </summary>
        protected virtual void SetBasicParameters()
        {
            // strówka zawierająca informacje o wszystkich parametrach raportu
            var parameters = ReportViewer.ServerReport.GetParameters();

            // SetReportParameter sends each value to the server report on its own and then clears
            // this list, so the list never holds more than one parameter at a time.
            var paramList = new List<ReportParameter>();

            // czy na raporcie jest parametr aktualnego użytkownika
            // przekaż id zalogowanego użytkownika
            foreach (var p in parameters)
            {
                // Only parameters that the report itself declares are filled. The user's ID goes
                // through SetReportParameter, where it is converted to a string and checked
                // against the declared type.
                if (p.Name == "CURRENT_USER")
                {
                    var currentUser = ObjectBuilder.GetInstance<IUserInfo>();
                    this.SetReportParameter(paramList, p, "CURRENT_USER", currentUser.ID);
                }

                // The value is the CultureInfo object. Its ToString gives the culture name, for
                // example "pl-PL", which is sent unchanged for a String parameter. If the
                // parameter is declared Integer, parsing fails and nothing is sent.
                if (p.Name == "LANGUAGE")
                {
                    var currentCult = Thread.CurrentThread.CurrentUICulture;
                    this.SetReportParameter(paramList, p, "LANGUAGE", currentCult);
                }
            }
        }

        /// <summary>
        /// Ustawiania parametru raportu w zależności od przekazanego typu raportu
        /// </summary>
        /// <param name="aParameters">lista parametrów do wysłania</param>
        /// <param name="aReportParameterInfo">informacje o aktualnym zainicjalizowanym parametrze raportu</param>
        /// <param name="sParamName">nazwa parametru raportu</param>
        /// <param name="sParamValue">wartość parametru raportu</param>
        private void SetReportParameter(List<ReportParameter> aParameters, ReportParameterInfo aReportParameterInfo, string sParamName, object sParamValue)
        {
            // A null list or null parameter info returns silently without sending anything.
            if (aParameters == null) return;
            if (aReportParameterInfo == null) return;

            // odczyt typu danej parametru raportu
            var type = aReportParameterInfo.DataType;

            // Switches on the type the report declares. Types not listed here send nothing.
            switch (type)
            {
                case ParameterDataType.Integer:
                    int intValue;
                    // The parsed number only serves as a check; the original string is what gets
                    // sent. For example, ID 42 becomes "42", parses, and is sent as "42". A value
                    // of "abc" is skipped with no error.
                    if (Int32.TryParse(sParamValue.ToString(), out intValue))
                    {
                        aParameters.Add(new ReportParameter(sParamName, sParamValue.ToString()));

                        // Each call sends just this one parameter, and the list is cleared right
                        // after, ready for the next call.
                        ReportViewer.ServerReport.SetParameters(aParameters);
                        aParameters.Clear();
                    }
                    break;
                case ParameterDataType.Float:
                    float floatValue;
                    // float.TryParse uses the current culture, so the decimal separator that is
                    // accepted follows the thread culture. The raw string is sent, not the parsed
                    // float.
                    if (float.TryParse(sParamValue.ToString(), out floatValue))
                    {
                        aParameters.Add(new ReportParameter(sParamName, sParamValue.ToString()));

                        ReportViewer.ServerReport.SetParameters(aParameters);
                        aParameters.Clear();
                    }
                    break;
                case ParameterDataType.DateTime:
                    DateTime dTime;
                    // The string must parse as a DateTime under the current culture. If it
                    // doesn't, the parameter is silently skipped.
                    if (DateTime.TryParse(sParamValue.ToString(), out dTime))
                    {
                        aParameters.Add(new ReportParameter(sParamName, sParamValue.ToString()));

                        ReportViewer.ServerReport.SetParameters(aParameters);
                        aParameters.Clear();
                    }
                    break;
                case ParameterDataType.Boolean:
                    bool boolVal;
                    // Boolean.TryParse accepts "True" or "False" in any letter case. Any other
                    // text leaves the parameter unset.
                    if (Boolean.TryParse(sParamValue.ToString(), out boolVal))
                    {
                        aParameters.Add(new ReportParameter(sParamName, sParamValue.ToString()));

                        ReportViewer.ServerReport.SetParameters(aParameters);
                        aParameters.Clear();
                    }
                    break;
                case ParameterDataType.String:
                    // String parameters are sent with no check, using whatever ToString returns.
                    aParameters.Add(new ReportParameter(sParamName, sParamValue.ToString()));

                    ReportViewer.ServerReport.SetParameters(aParameters);
                    aParameters.Clear();
                    break;
            }
        }

        /// <summary>
        /// Wydarzenie wywoływane przy załadowaniu kontrolki
        /// </summary>
        /// <param name="sender">obiekt wywołujący</param>
        /// <param name="e">parametry wywołania</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Forces CreateChildControls to run, so the ReportViewer field is set before it is
            // configured below.
            EnsureChildControls();

            // On postbacks, all of the configuration and parameter sending below is skipped.
            if (!Page.IsPostBack)
            {
                // pobranie informacji przekazanych w adresie @
                ReportNavigationData reportNavigationData;

                // Without parseable navigation data, the load fails with an exception carrying the
                // localized message.
                if (!NavigationManager.TryParseQueryString(out reportNavigationData))
                    throw new Exception(Lang.BrakParametrowWymaganychDoWyswietleniaRaportu);

                var reportServerConfiguration = ObjectBuilder.GetInstance<IReportServerConfiguration>();

                //Konfiguracja Web Reports
                ReportViewer.ServerReport.ReportServerCredentials = new MyReportServerCredentials(reportServerConfiguration);
                // Trailing slashes are removed from the root catalog before the report path is
                // appended. For example, "/Reports/" and "/Sales/Monthly" give
                // "/Reports/Sales/Monthly".
                ReportViewer.ServerReport.ReportPath = reportServerConfiguration.RootCatalog.TrimEnd('/') + reportNavigationData.ReportPath;
                // The configured address is turned into a Uri, and the constructor throws
                // UriFormatException if the address is not a valid absolute URI.
                ReportViewer.ServerReport.ReportServerUrl = new Uri(reportServerConfiguration.ServerViewPageAddress);

                //Zapis standardowych parametrów raportu, nie przesyłanych przez kontrolkę
                //Wymagane w przypadku operacji na raporcie nie generowanych przez kontrolkę
                var params2 = new List<ReportParameter>();
                // Keys and values both come from the decrypted query string.
                var decryptedQuery = UrlEncryptor.DecryptQueryString(Request.Url.PathAndQuery);
                // Every decrypted query key except ReportPath (compared without regard to case)
                // becomes a report parameter with its value. For example,
                // ReportPath=/x&Region=North sends only Region=North.
                foreach (string prm in decryptedQuery.Keys)
                {
                    if (prm.Equals("ReportPath", StringComparison.InvariantCultureIgnoreCase))
                        continue;                    
                    
                    ReportParameter param = new ReportParameter(prm, decryptedQuery[prm]);
                    params2.Add(param);
                }
                // The server is called only when at least one parameter was collected.
                if (params2.Count > 0)
                {
                    // These query-string values are sent before SetBasicParameters, so
                    // CURRENT_USER and LANGUAGE are sent after any same-named query value.
                    ReportViewer.ServerReport.SetParameters(params2);
                }

                //ustawienie podstawowych parametrów w raporcie
                SetBasicParameters();

                //ustawienie parametrów do raportu
                SetReportParameters();
            }
        }

        /// <summary>
        /// Metoda odpowiedzialna za stworzenie podrzędnych kontrolek bazujących
        /// na danych pobranych z sesji
        /// </summary>
        protected override void CreateChildControls()
        {


            // utworzeie skryptmenadżera - wymagany do poprawnego działania kontrolki
            if (ScriptManager.GetCurrent(Page) == null)
            {
                // A ScriptManager is added only when the page has none. Its ID uses the ticks of
                // the current UTC date, so the ID is the same for every request on a given day.
                var sm = new ScriptManager { 
                    ID = "ScriptManager" + DateTime.UtcNow.Date.Ticks, 
                    EnablePartialRendering = true,
                    ScriptMode = ScriptMode.Release
                };
                Controls.Add(sm);
            }

            // The base child controls are created before the table is added.
            base.CreateChildControls();

            // The table has two rows: a title row with the localized ReportView text, then a row
            // holding the ReportViewer.
            var htmlTable = new System.Web.UI.HtmlControls.HtmlTable();
            htmlTable.Attributes["width"] = "100%";
            htmlTable.Attributes["border"] = "0";
            htmlTable.Attributes["class"] = "CSS_Control";
            htmlTable.Attributes["cellspacing"] = "0";
            htmlTable.Attributes["cellpadding"] = "0";

            var htmlTableRow = new System.Web.UI.HtmlControls.HtmlTableRow();
            var htmlTableCell = new System.Web.UI.HtmlControls.HtmlTableCell();

            htmlTableCell.Attributes["class"] = "a-title";
            // InnerHtml writes the localized text as markup.
            htmlTableCell.InnerHtml = Localization.ReportView;

            htmlTableRow.Cells.Add(htmlTableCell);
            htmlTable.Rows.Add(htmlTableRow);

            htmlTableRow = new System.Web.UI.HtmlControls.HtmlTableRow();
            htmlTableCell = new System.Web.UI.HtmlControls.HtmlTableCell();
            htmlTableCell.Attributes["class"] = "CSS_Text";

            // utworzenie kontrolki reportviewer
            ReportViewer = new ReportViewer();

            // ustawienie podstawowych właściwości kontrolki reportviewer
            ReportViewer.ProcessingMode = ProcessingMode.Remote;
            // These are plain HTML attributes on the viewer's element, not its font properties.
            ReportViewer.Attributes["Font-Names"] = "Verdana";
            ReportViewer.Attributes["Font-Size"] = "8pt";
            // The viewer has a fixed height of 600 pixels and fills the full width of its cell.
            ReportViewer.Height = new Unit(600, UnitType.Pixel);
            ReportViewer.Width = new Unit(100, UnitType.Percentage);

            htmlTableCell.Controls.Add(ReportViewer);
            htmlTableRow.Cells.Add(htmlTableCell);
            htmlTable.Rows.Add(htmlTableRow);
            // The table is added after any ScriptManager created above.
            Controls.Add(htmlTable);
        }

        /// <summary>
        /// Klasa służaca do autoryzacji użytkownika aplikacji tworzącej raport
        /// </summary>
        [Serializable]
        private sealed class MyReportServerCredentials : IReportServerCredentials
        {
            /// <summary>
            /// Holds the configuration so that NetworkCredentials can read ReportCredentials each
            /// time the viewer asks for them.
            /// </summary>
            private readonly IReportServerConfiguration m_config;

            /// <summary>
            /// Inicjalizuje nową instancję klasy <see cref="MyReportServerCredentials"/>.
            /// </summary>
            /// <param name="a_config">obiekt <see cref="IReportServerConfiguration"/> przechowujący konfigurację serwera raportów</param>
            public MyReportServerCredentials(IReportServerConfiguration a_config)
            {
                // The configuration object is stored as given.
                m_config = a_config;
            }

            /// <summary>
            /// Identyfikuje post wywołujący
            /// </summary>
            public WindowsIdentity ImpersonationUser
            {
                // Returning null tells the viewer not to impersonate a Windows user.
                get { return null; }
            }

            /// <summary>
            /// Pobiera mechanisms autoryzacji
            /// </summary>
            public ICredentials NetworkCredentials
            {
                // Returns whatever credentials the configuration supplies at the moment of the
                // call.
                get { return m_config.ReportCredentials; }
            }

            /// <summary>
            /// Pobiera autoryzacje
            /// </summary>
            public bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority)
            {
                // All outputs are set to null, and returning false tells the viewer that forms
                // authentication is not used, so only NetworkCredentials apply.
                authCookie = null;
                userName = password = authority = null;
                return false;
            }
        }
    }
}
