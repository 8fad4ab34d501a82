/*
 * Sets up the node environment and configuration replacement through the shared EnvNode.Default
 * and ConfigReplacer.Default instances. Start replaces configuration first and then starts the
 * node. The node's polling loop re-checks configuration, and a detected change reaches
 * DefaultOnConfigChanged. That handler filters the change by ConfigRecheckMode and passes it to
 * the host-supplied NotifyOfChangedConfig callback. Extension methods turn node states into the
 * status text given to SetStatus.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.Environment.Configuration
{
    public static class CommonNodeEnvSetup
    {
        public enum ConfigRecheckModeEnum
        {
            NONE,
            REPORT_USED_CONFIG_ONLY,
            REPORT_ALL
        }

        public static ConfigRecheckModeEnum ConfigRecheckModeDefault = ConfigRecheckModeEnum.REPORT_USED_CONFIG_ONLY;

        public const string CONFIG_RECHECK_MODE = "VSFE.CONFIG_RECHECK_MODE";

        public static void Start()
        {
            // Each of the two steps returns early when its work is already done, so a second Start
            // only sends the STARTING status again with the force flag set.
            ConfigReplacerOnly();
            StartNodeEnv();

            EnvNode.Default.SetStatus( "STARTING", true );
        }

        /// <summary>
        /// One subscription receives messages from both the replacer and the node. Unsubscribing
        /// must use the same delegate so that it is detached from both.
        /// </summary>
        public static event EventHandler<LogEventArgs> Log
        {
            add
            {
                ConfigReplacer.Default.Log += value;
                EnvNode.Default.Log += value;
                return;
            }
            remove
            {
                ConfigReplacer.Default.Log -= value;
                EnvNode.Default.Log -= value;
                return;
            }
        }

        private static void StartNodeEnv()
        {
            // The handlers below are attached only on the first start, which keeps repeated calls
            // from subscribing them twice. If EnvNode was started elsewhere first, they are not
            // attached at all.
            if (EnvNode.Default.IsStarted)
            {
                return;
            }

            EnvNode.Default.Start();
            EnvNode.Default.OnPollingLoop += EnvPollingLoop;
            ConfigReplacer.Default.ConfigChanged += DefaultOnConfigChanged;
        }

        private static void DefaultOnConfigChanged(
            object a_sender,
            ConfigReplacer.ConfigurationChangedEventArgs a_configurationChangedEventArgs
        )
        {
            // Both values are read once, so the checks and the call see the same values. Copying
            // the delegate stops a concurrent reset to null from causing a call through null. This
            // read throws InvalidOperationException if the appSetting is invalid.
            var configRecheckMode = ConfigRecheckMode;
            var notifyOfChangedConfig = NotifyOfChangedConfig;

            if (configRecheckMode == ConfigRecheckModeEnum.NONE)
            {
                return;
            }

            if (notifyOfChangedConfig == null)
            {
                return;
            }

            // A change whose UsedConfigChange is null is dropped under REPORT_USED_CONFIG_ONLY.
            // The same change reaches the callback under REPORT_ALL.
            if (configRecheckMode == ConfigRecheckModeEnum.REPORT_USED_CONFIG_ONLY &&
                a_configurationChangedEventArgs.UsedConfigChange == null)
            {
                return;
            }

            notifyOfChangedConfig( "App.config configuration source has changed, consider a restart or change appSetting " +
                                   CONFIG_RECHECK_MODE + " to suppress this warning.",
                                   a_configurationChangedEventArgs );
        }

        private static void EnvPollingLoop( object a_sender, EventArgs a_eventArgs )
        {
            try
            {
                // The exception is logged and swallowed, so a failed re-check does not escape to
                // the code that raises OnPollingLoop.
                ConfigReplacer.Default.RecheckConfig();
            }
            catch ( Exception ex )
            {
                Logger.LogError( "VSFE", "Configuration re-check failed.", ex );
            }
        }

        public static Action<string, ConfigReplacer.ConfigurationChangedEventArgs> NotifyOfChangedConfig = null;

        private static ConfigRecheckModeEnum? m_manualConfigRecheckMode = null;

        /// <summary>
        /// A value assigned through the setter takes priority, and assigning null goes back to the
        /// appSetting. The setting is read again on every get and parsed ignoring case, so
        /// 'report_all' gives REPORT_ALL. Bad text is rethrown with the list of valid names. The
        /// getter never returns null.
        /// </summary>
        public static ConfigRecheckModeEnum? ConfigRecheckMode
        {
            get
            {
                if ( m_manualConfigRecheckMode != null )
                {
                    return m_manualConfigRecheckMode;
                }

                try
                {
                    var configRecheckModeS = ConfigurationManager.AppSettings[CONFIG_RECHECK_MODE];

                    return string.IsNullOrEmpty( configRecheckModeS )
                               ? ConfigRecheckModeDefault
                               : (ConfigRecheckModeEnum)Enum.Parse( typeof(ConfigRecheckModeEnum),
                                                                    configRecheckModeS, true );
                }
                catch ( Exception ex )
                {
                    throw new InvalidOperationException( "AppSettings key " + CONFIG_RECHECK_MODE +
                                                         " has an invalid value. Default used for empty value is " +
                                                         ConfigRecheckModeDefault + ". Valid values are: " +
                                                         String.Join( " or ", Enum.GetNames( typeof(ConfigRecheckModeEnum) ) ), ex );
                }
            }
            set { m_manualConfigRecheckMode = value; }
        }

        public static void StartDefaultNodeEnvOptionally()
        {
            // Unlike Start, this path does not run ConfigReplacerOnly. The node starts only when
            // LoadNameIfEmpty returns true.
            if (EnvNode.Default.LoadNameIfEmpty())
            {
                StartNodeEnv();
                EnvNode.Default.SetStatus("STARTING", true);
            }
            else
            {
                Trace.WriteLine( "VSFE.NODE_NAME not set, but it is not mandatory in this context. NodeEnv functionality will not be available." );
            }
            return;
        }

        public static void ConfigReplacerOnly()
        {
            if (ConfigReplacer.Default.IsAlreadyReplaced)
            {
                return;
            }
            // Load and Replace run first, then two checks that can throw. If either check throws,
            // CleanupXmlDoc is skipped and the exception reaches the caller.
            ConfigReplacer.Default.Load();
            ConfigReplacer.Default.Replace();
            ConfigReplacer.Default.ThrowIfXmlProcInstrReplacementsMiss();
            ConfigReplacer.Default.ThrowForMissingConfigurationReplacements();
            ConfigReplacer.Default.CleanupXmlDoc();
            return;
        }

        public static void SetStatusError( this EnvNode a_envNode, bool a_bForceNow = false, string a_extraShortMessage = null )
        {
            // A null node is ignored. A null or empty message gives 'ERROR', while 'DB' gives
            // 'ERROR DB'. Stopping and Stopped force the status by default; the others do not.
            a_envNode?.SetStatus( "ERROR" + ( string.IsNullOrEmpty( a_extraShortMessage ) ? null : " " + a_extraShortMessage ), a_bForceNow );
        }

        public static void SetStatusOk( this EnvNode a_envNode, bool a_bForceNow = false )
        {
            a_envNode?.SetStatus( "OK", a_bForceNow );
        }

        public static void SetStatusStopping( this EnvNode a_envNode, bool a_bForceNow = true )
        {
            a_envNode?.SetStatus( "STOPPING", a_bForceNow );
        }

        public static void SetStatusStopped( this EnvNode a_envNode, bool a_bForceNow = true )
        {
            a_envNode?.SetStatus( "STOPPED", a_bForceNow );
        }

        public static void SetStatusDiagnosing( this EnvNode a_envNode, int a_current, int a_allDiagnosesToRun, bool a_bForceNow = false )
        {
            a_envNode?.SetStatus( "DIAGNOSING " + a_current + "/" + a_allDiagnosesToRun, a_bForceNow );
        }
    } // CommonNodeEnvSetup
}
