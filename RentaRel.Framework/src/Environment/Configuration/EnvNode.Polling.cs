/*
 * Keeps this process's entry in a node registry current and picks up commands placed there. Start
 * resolves the node name and a registry, by default a DbEnvNodeRegistry built from
 * connection-string settings, and then starts a timer that fires at once and every UpdateDbPeriod
 * seconds. Each tick, and each SetStatus call once started, runs TalkToRegistry under a lock. It
 * reads the stored row and inserts one if missing; otherwise it reports an identity clash, offers
 * any stored command to the registered handlers, and writes refreshed local data back, clearing
 * the command if a handler accepted it. Errors inside a conversation are logged, not thrown.
 */
namespace RentaRel.Framework.Environment.Configuration {
using System;
using System.Configuration;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using RentaRel.Framework.Utilities;

/// <summary>
/// NOT tested for multidomains since here we expect a unique machine name + pid.
/// </summary>
public partial class EnvNode {

    public static EnvNode Create() { return new EnvNode(); }
    public string PassiveUri { get; set; }
    public NodeData CurrentData { get; private set; }
    public string NodeName;
    public int UpdateDbPeriod { get; set; }
    /// <summary>
    /// Reports whether a polling timer exists; Stop makes this false while IsStarted stays true.
    /// </summary>
    public bool IsPoolingActive { get { return m_pollingTimer != null; } }
    public bool IsStarted { get; private set; }
    private readonly BootstrappingLogger m_logger = new BootstrappingLogger("VSFE.EnvNode: ");

    #region pollingThread

    public IEnvNodeRegistry NodeRegistry;

    public const string CONFIG_KEY_NODE_NAME = "VSFE.NODE_NAME";
    public const string CONFIG_KEY_NODES_DB = "VSFE.NODES_DB";
    public const string CONFIG_KEY_POLLING_INTERVAL_S = "VSFE.POLLING_INTERVAL";
    private const int DEFAULT_POLLING_INTERVAL_S = 30;

    #region startFns

    /// <summary>
    /// Can be called again: an existing NodeRegistry is kept and a running timer is replaced. With
    /// no registry set and no usable connection string it returns without starting, and IsStarted
    /// stays false.
    /// </summary>
    public EnvNode Start() {
        if (!LoadNameIfEmpty())
            throw new InvalidOperationException("VSFE.EnvNode: The node`s name must be set, usually with the appSettings key '"+CONFIG_KEY_NODE_NAME+"' to some unique value along all the app`s environment (sth. like AppName + node role + counter or hostname)");

        if (NodeRegistry == null) {
            var connStrSett = GetDbRegistryConnectString();
            if (connStrSett == null)
                return this;
            NodeRegistry = new DbEnvNodeRegistry(connStrSett, m_logger);
        }

        if (m_pollingTimer != null)
            m_pollingTimer.Dispose();
        // A due time of 0 runs the first conversation right away. A period below 1 gives
        // Timeout.Infinite, so polling happens only once; a period of 30 gives 30000 ms.
        m_pollingTimer = new Timer(PoolingCallback, null, 0, UpdateDbPeriod < 1 ? Timeout.Infinite : UpdateDbPeriod * 1000);
        m_logger.Log(LogEventArgs.SeverityEn.INFO, "Starting active NodeHost with an update period of " + UpdateDbPeriod + " s.");
        IsStarted = true;
        return this;
    }

    public bool LoadNameIfEmpty() {
        // A name set in code wins, and the appSetting is read only when NodeName is null or empty.
        // A whitespace-only name fails the check.
        if (string.IsNullOrEmpty(NodeName))
            NodeName = ConfigurationManager.AppSettings[CONFIG_KEY_NODE_NAME];
        return !XObjectExt.IsNullOrWhitespace(NodeName);
    }

    /// <summary>
    /// Falls back from the dedicated nodes connection string to VSFE.CONFIG_DB. An entry whose
    /// string is blank counts as missing, and null means neither is usable.
    /// </summary>
    public static ConnectionStringSettings GetDbRegistryConnectString() {
        var cs = ConfigurationManager.ConnectionStrings[CONFIG_KEY_NODES_DB];
        if (cs != null && !string.IsNullOrWhiteSpace(cs.ConnectionString))
            return cs;
        cs = ConfigurationManager.ConnectionStrings["VSFE.CONFIG_DB"];
        if (cs != null && !string.IsNullOrWhiteSpace(cs.ConnectionString))
            return cs;
        return null;
    }

    /// <summary>
    /// Only polling stops. IsStarted is not reset, so SetStatus still contacts the registry
    /// afterwards.
    /// </summary>
    public void Stop() {
        if (m_pollingTimer != null)
            m_pollingTimer.Dispose();
        m_pollingTimer = null;
    }

    #endregion startFns

    /// <summary>
    /// The status is stored locally even when not started, so it goes out with the first
    /// conversation after Start. With a_bForceNow the write runs synchronously on the caller's
    /// thread; otherwise it is queued to the thread pool. The lock in TalkToRegistry serialises
    /// both paths with timer ticks.
    /// </summary>
    public void SetStatus(string a_status, bool a_bForceNow = false) {
        CurrentData.Status = a_status;
        if (!IsStarted)
            m_logger.Log(LogEventArgs.SeverityEn.WARNING, "Setting the status is not possible, mechanism was not started");
        else {
            if (a_bForceNow)
                TalkToRegistry();
            else
                ThreadPool.QueueUserWorkItem(a_state => TalkToRegistry());
            m_logger.Log(LogEventArgs.SeverityEn.INFO, "Setting status to: " + a_status);
        }
    }

    public event EventHandler<LogEventArgs> Log {
        add { m_logger.OnLog += value; }
        remove { m_logger.OnLog -= value; }
    }

    public delegate bool ScheduleCommandDelegate(EnvNode a_sender, CmdEventArgs a_cmdEa);

    public event ScheduleCommandDelegate CommandHandlers {
        add { _commandHandlers.Add(value); }
        // Matches by target and method rather than by delegate instance, and removes every match,
        // so a handler added twice is removed completely.
        remove { _commandHandlers.RemoveAll(d => d.Target == value.Target && d.Method == value.Method); }
    }

    /// <summary>
    /// The |= operator does not short-circuit, so every handler runs even after one accepts; the
    /// result is true if any returned true.
    /// </summary>
    private bool ScheduleKnownCommands(string a_command) {
        bool recognized = false;
        foreach (var handler in _commandHandlers)
            recognized |= handler(this, new CmdEventArgs(a_command));
        return recognized;
    }

    #endregion pollingThread

    #region privates

    private readonly System.Collections.Generic.List<ScheduleCommandDelegate> _commandHandlers = new System.Collections.Generic.List<ScheduleCommandDelegate>();

    private readonly object m_lock = new object();

    /// <summary>
    /// Reads the polling interval from appSettings, throwing InvalidOperationException for a
    /// non-numeric value, and fills CurrentData from the local machine and process.
    /// </summary>
    private EnvNode() {
        UpdateDbPeriod = DEFAULT_POLLING_INTERVAL_S;
        UpdateDbPeriod = ReadConfig(CONFIG_KEY_POLLING_INTERVAL_S, DEFAULT_POLLING_INTERVAL_S);
        CurrentData = new NodeData();
        CurrentData.LoadLocal();
    }

    /// <summary>
    /// A missing key gives the default. A present value that cannot convert, such as 'abc' for an
    /// int, throws with the key named. Convert.ChangeType uses the current culture.
    /// </summary>
    private static T ReadConfig<T>(string a_key, T a_default) {
        var value = ConfigurationManager.AppSettings[a_key];
        if (value == null)
            return a_default;
        try {
            return (T) Convert.ChangeType(value, typeof(T));
        }
        catch (Exception e) {
            throw new InvalidOperationException("Cannot convert value '" + value + "' of the config key '" + a_key + "' to type " + typeof(T).Name + ".", e);
        }
    }

    /// <summary>
    /// OnPollingLoop is raised after every timer-driven conversation, even a failed one, because
    /// TalkToRegistry catches its own errors.
    /// </summary>
    private void PoolingCallback(object a_state) {
        TalkToRegistry();
        OnOnPollingLoop();
    }

    public event EventHandler OnPollingLoop;

    /// <summary>
    /// Incremented after each successful read. The first-success messages therefore appear only if
    /// the very first read is followed by a successful write.
    /// </summary>
    private int m_successfulDbConversations;
    private Timer m_pollingTimer;
    /// <summary>
    /// The first mismatch is not logged, for example a row left by an earlier run that this node
    /// then overwrites. The error is logged from the second mismatch on.
    /// </summary>
    private int _dataMismatchCount;

    private void TalkToRegistry() {
        lock (m_lock) {
            try {
                // A null result means no row exists for this name, so the node inserts itself with
                // the current data.
                var a_currentData = NodeRegistry.GetNodeData(NodeName);
                m_successfulDbConversations++;
                if (a_currentData == null) {
                    CurrentData.PassiveUri = PassiveUri;
                    CurrentData.StatusDate = DateTime.UtcNow;
                    NodeRegistry.InsertNodeData(NodeName, CurrentData);
                    if (1 == m_successfulDbConversations)
                        m_logger.Log(LogEventArgs.SeverityEn.INFO, "Successfully inserted node data for the first time.");
                }
                else {
                    if (!a_currentData.IsSameIdAs(CurrentData)) {
                        if (_dataMismatchCount > 0)
                            m_logger.Log(LogEventArgs.SeverityEn.ERROR, "There is another active node with the same name (" + NodeName + "): " + a_currentData.IdToString());
                        _dataMismatchCount ++;
                    }

                    // Commands are offered to handlers before the write, and the stored command is
                    // cleared only when a handler accepts it. An unrecognised command stays in the
                    // row and is offered again on every later conversation.
                    bool scheduled = !XObjectExt.IsNullOrWhitespace(a_currentData.Command) && ScheduleKnownCommands(a_currentData.Command);

                    // The IP, host, PID, start date and directory are refreshed on every
                    // conversation, so the row follows changes such as a new IP. Status and
                    // Comment keep their current values.
                    CurrentData.LoadLocal();
                    CurrentData.PassiveUri = PassiveUri;
                    CurrentData.StatusDate = DateTime.UtcNow;
                    NodeRegistry.UpdateNodeData(NodeName, CurrentData, scheduled);
                    if (scheduled)
                        CurrentData.Command = null;
                    if (1 == m_successfulDbConversations)
                        m_logger.Log(LogEventArgs.SeverityEn.INFO, "Successfully updated node data for the first time.");
                }
            }
            catch (Exception e) {
                m_logger.Log(LogEventArgs.SeverityEn.ERROR, "Exception occured while updating node data in node registry: " + e);
            }
        }
    }

    /// <summary>
    /// IPv4 addresses (4 bytes) are moved ahead of the others with their order kept, so the first
    /// IPv4 address of an interface that is up and not loopback wins. Returns null when there are
    /// no addresses.
    /// </summary>
    public static string GetFirstActiveIP() {
        var ips = NetworkInterface.GetAllNetworkInterfaces()
                                  .Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback && i.OperationalStatus == OperationalStatus.Up)
                                  .SelectMany(i => i.GetIPProperties().UnicastAddresses).Select(p => p.Address).ToList();
        if (ips.Count == 0)
            return null;
        ips = ips.Where(a => a.GetAddressBytes().Length == 4).Concat(ips.Where(a => a.GetAddressBytes().Length != 4)).ToList();
        return ips[0].ToString();
    }

    private void OnOnPollingLoop() { if (OnPollingLoop != null) OnPollingLoop(this, EventArgs.Empty); }
    /// <summary>
    /// Shared instance used by EnvironmentConfigurator and PassiveUriSettingBehavior. It is built
    /// during type initialisation, so configuration is read at that point.
    /// </summary>
    public static readonly EnvNode Default = new EnvNode();

    #endregion privates

}

}
