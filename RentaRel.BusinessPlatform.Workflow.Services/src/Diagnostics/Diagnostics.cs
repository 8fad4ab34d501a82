/*
 * A background loop gathers diagnostic data from named targets and logs it. Start launches a task
 * that, on each pass where full-debug logging is on for the "Diagnostic" component, asks every
 * registered target for its DiagnosticData. The entries are logged only when at least one reports
 * essential information, and the data is kept in the DiagnosticData property. The task then waits
 * up to ten seconds on an event before the next pass. Stop clears the enabled flag and signals the
 * event, so a waiting loop wakes at once and ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.Framework.Log;
using RentaRel.Framework.Log.MessageExtensions.Internal;
using RentaRel.Framework.Log.MessageExtensions;
using Lang = RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang.WorkflowServices;

namespace RentaRel.BusinessPlatform.Workflow.Services.Diagnostics
{
    [Serializable]
    public class DiagnosticData
    {        
        /// <summary>
        /// Entries are keyed by name, and the dictionary is handed out as is through Entries, so
        /// callers fill it directly.
        /// </summary>
        private readonly IDictionary<string, DiagnosticDataEntry> _diagnosticEntriesEntries = new Dictionary<string, DiagnosticDataEntry>();

        public IDictionary<string, DiagnosticDataEntry> Entries => _diagnosticEntriesEntries;

        public bool ContainsEssentialInformation()
        {
            // An empty dictionary gives false, so data with no entries is never logged.
            return Entries.Values.Any(entry => entry.ContainsEssentialInformation());
        }
    }
    
    [Serializable]
    public abstract class DiagnosticDataEntry
    {
        public object Data
        {
            get;
            set;
        }

        public abstract ILogMessageCreatable GetLogMessage();

        public abstract bool ContainsEssentialInformation();
    }

    public class DiagnosticService : IDiagnosticService
    {
        private readonly IDictionary<string, IDiagnosticTarget> m_targets = new Dictionary<string, IDiagnosticTarget>();

        /// <summary>
        /// This is replaced after each target is handled, so with several targets it holds the data
        /// of the last target visited in that pass.
        /// </summary>
        public DiagnosticData DiagnosticData { get; private set; } = new DiagnosticData();
        
        /// <summary>
        /// The event starts unsignalled and serves as a sleep that Stop can cut short.
        /// </summary>
        private readonly ManualResetEvent m_resetEvent = new ManualResetEvent(false);
        private const string ShortComponentName = "Diagnostic";
        private bool m_enabled;

        public void Start()
        {
            StartMonitoringThread();
        }

        public void Stop()
        {
            // The flag is cleared before the event is signalled, so the woken loop sees false and
            // exits. The event is reset when monitoring is started again.
            m_enabled = false;
            m_resetEvent.Set();
        }

        private void StartMonitoringThread()
        {
            // The flag is set and the event reset before the task starts, so a Stop call made
            // before the task runs is not overwritten.
            m_resetEvent.Reset();
            m_enabled = true;

            Task.Run(() =>
            {
                var timeout = TimeSpan.FromSeconds(10);
				
                do
                {
					//supress too frequent monitor log updates
                    if (Logger.Current.IsLogging(LogLevel.FullDebug, ShortComponentName))
                    {
                        // When full-debug logging is off, no target is collected and the pass only
                        // waits.
                        foreach (var diagnosticTarget in m_targets)
                        {
                            HandleDiagnosticTarget(diagnosticTarget.Key, diagnosticTarget.Value);
                        }
                    }

                    if (m_enabled)
                    {
                        // WaitOne returns early when Stop sets the event. Otherwise it returns
                        // after ten seconds, and the flag is checked again before the next pass.
                        m_resetEvent.WaitOne(timeout);
                    }
                } while (m_enabled);
            });
        }

        private void HandleDiagnosticTarget(string componentName, IDiagnosticTarget diagnosticTarget)
        {
            try
            {
                var diagnosticData = diagnosticTarget.CollectDiagnosticData();
                ILogMessageCreatable logMessage = LogMessageCreator.Create(componentName);
                
                if (diagnosticData.ContainsEssentialInformation())
                {
                    foreach (var entry in diagnosticData.Entries)
                    {
                        logMessage.Add(entry.Value.GetLogMessage());
                    }

                    Logger.Current.LogInfo(ShortComponentName, logMessage);
                }
				
                // Data without essential information is still stored here, even though it was not
                // logged.
                DiagnosticData = diagnosticData;
            }
            catch (Exception ex)
            {
                // A failing target is only logged. The loop and the other targets go on, and
                // DiagnosticData keeps its previous value.
                Logger.LogFatal(string.Format(Lang.WorkerDiagnosticServiceHandleDiagnosticTargetWystapilBladPodczasPrzetwarzaniaDanychDiagnostycznychPochodzacychZKomponentu0, componentName), ex);
            }
        }

        public void RegisterTarget(string targetName, IDiagnosticTarget target)
        {
            // A second registration under an existing name is ignored, so the first target
            // registered under that name stays.
            if (!m_targets.ContainsKey(targetName))
            {
                m_targets.Add(targetName, target);
            }            
        }
    }
}
