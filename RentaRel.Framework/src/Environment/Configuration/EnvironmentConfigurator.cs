/*
 * Sets up configuration handling for the library when constructed, and stops its own re-check
 * timer when disposed. The constructor routes config-value translation through
 * ConfigReplacer.Default and starts the default node setup. Only when EnvNode.Default is not
 * already polling does it start a timer that re-checks configuration every VSFE.POLLING_INTERVAL
 * seconds, or 10 when the key is absent. It also forwards setup log events to Logger and reloads
 * translated values whenever ConfigReplacer reports a change.
 */
namespace RentaRel.Framework.Environment.Configuration {

using System;
using System.Configuration;
using System.Threading;
using RentaRel.Framework.Log;

public sealed class EnvironmentConfigurator : IDisposable {

    private IDisposable m_configRecheckObs;

    public EnvironmentConfigurator() {
        CommonNodeEnvSetup.ConfigRecheckModeDefault = CommonNodeEnvSetup.ConfigRecheckModeEnum.NONE;

        CentralConfigurationHelper.SetTranslateConfigValueDelegate(val => ConfigReplacer.Default.GetMapped(val));
        CommonNodeEnvSetup.ConfigReplacerOnly();
        CommonNodeEnvSetup.StartDefaultNodeEnvOptionally();

        if (!EnvNode.Default.IsPoolingActive) {
            var pollingIntAppSetting = ConfigurationManager.AppSettings["VSFE.POLLING_INTERVAL"] ?? "10";
            // A blank value disables re-checking, and a non-number makes int.Parse throw, failing
            // construction. "0" also disables it, while "15" re-checks every 15 s with the first
            // check after 15 s.
            var pollingSecs = string.IsNullOrWhiteSpace(pollingIntAppSetting) ? 0 : int.Parse(pollingIntAppSetting);
            if (pollingSecs > 0) {
                Logger.LogInfo("VSFE", "Configuration will be re-checked every {0}s. - appSetting {1}", null, pollingSecs, "VSFE.POLLING_INTERVAL");
                m_configRecheckObs = new Timer(Sm_recheckCallback, null, TimeSpan.FromSeconds(pollingSecs), TimeSpan.FromSeconds(pollingSecs));
            }
            else {
                Logger.LogInfo("VSFE", "Configuration will not be automatically re-checked - appSetting VSFE.POLLING_INTERVAL");
            }
        }

        // INFO and WARNING map directly, and any other severity is logged as ERROR.
        CommonNodeEnvSetup.Log += (a_sender, a_args) =>
            Logger.Log("VSFE",
                       a_args.Severity == LogEventArgs.SeverityEn.INFO ? LogLevel.INFO
                       : a_args.Severity == LogEventArgs.SeverityEn.WARNING ? LogLevel.WARNING
                       : LogLevel.ERROR, a_args.Message);

        ConfigReplacer.Default.ConfigChanged += (s,e)=> CentralConfigurationHelper.ReloadTranslatedValues();
        DateTimeApp.ForceInit(); //force local time zone util to be determined in order to prevent async deadline;
    }

    /// <summary>
    /// Exceptions are logged and swallowed so they do not escape the timer thread, and later ticks
    /// keep running.
    /// </summary>
    private static readonly TimerCallback Sm_recheckCallback = x => {
        try {
            ConfigReplacer.Default.RecheckConfig();
        }
        catch (Exception e) {
            Logger.LogError("VSFE", "Configuration re-check failed.", e);
        }
    };

    /// <summary>
    /// Only the re-check timer is released; the event subscriptions made in the constructor stay
    /// attached.
    /// </summary>
    public void Dispose() {
        if (m_configRecheckObs != null) {
            m_configRecheckObs.Dispose();
            m_configRecheckObs = null;
        }
    }
}

}
