/*
 * Registers a client-side logger on the page, passing the handler URL and a log level read from
 * the WEBLOGGER_LEVEL app setting, and renders no wrapping markup.
 */
using System;
using System.Configuration;
using System.Text;
using System.Web.UI;
using RentaRel.BusinessPlatform.Core.Configuration;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Controls.Common
{
    public class WebLogger : RentaRel.BusinessPlatform.Common.Web.Controls.BaseWebControl
    {
        #region srtingi

        private const string WEB_LOGGER_URL = "WebLogger.ashx";

        #endregion

        #region Pola

        private string m_webLoggerLevel;

        #endregion

        #region Właściwości

        public string WebLoggerUrl
        {
            get
            {
                return WEB_LOGGER_URL;
            }
        }

        /// <summary>
        /// Fetched on first read and cached. A missing or empty setting throws
        /// ConfigurationErrorsException, and because an empty value is never stored, each later
        /// read repeats the lookup.
        /// </summary>
        public string WebLoggerLevel
        {
            get
            {
                if (string.IsNullOrEmpty(m_webLoggerLevel))
                {
                    m_webLoggerLevel = RentaRel.Framework.ObjectBuilder.GetInstance<IAppSettingsConfiguration>().GetValueByKey("WEBLOGGER_LEVEL");

                    if (string.IsNullOrEmpty(m_webLoggerLevel))
                    {
                        throw new ConfigurationErrorsException(Lang.Web.BrakKluczaWEBLOGGERLEVELWSekcjiAppSettingsWPlikuKonfiguracyjnym);
                    }
                }

                return m_webLoggerLevel;
            }
        }
        #endregion

        #region Metody

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var sb = new StringBuilder();
            // Reading WebLoggerLevel here makes pre-render throw when the setting is missing. With
            // level DEBUG the script is var logger = new Logger('<resolved url>','DEBUG');
            // followed by logger.Register();.
            sb.AppendFormat("var logger = new Logger('{0}','{1}');", this.ResolveClientUrl(WebLoggerUrl), this.WebLoggerLevel);
            sb.AppendLine("logger.Register();");

            // There is no prior check here: ClientScriptManager ignores a later registration with
            // the same type and key, so only the first instance's script is emitted.
            this.Page.ClientScript.RegisterClientScriptBlock(
                typeof(WebLogger),
                "RentaRel.BusinessPlatform.Web.Controls.Common.WebLogger",
                sb.ToString(),
                true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.RenderContents(writer);
        }

        #endregion
    }
}
