using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Configuration;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.Configuration;
using System.Xml;
using System.Xml.Linq;
using RentaRel.Framework.Utilities;

namespace RentaRel.Framework.Environment.Configuration
{
    /// <summary>
    /// Derives from MarshalByRefObject, so an instance can be used from another AppDomain through a
    /// proxy. Calls must come in order: Load, then Replace.
    /// ThrowForMissingConfigurationReplacements, ThrowIfXmlProcInstrReplacementsMiss and Save read
    /// what Replace recorded or built. After CleanupXmlDoc, Replace throws, while RecheckConfig
    /// reloads the template file itself.
    /// </summary>
    public class ConfigReplacer : MarshalByRefObject
    {
        /// <summary>
        ///   Default singleton-ish replacer
        /// </summary>
        /// <remarks>
        ///   Start by associating <see cref="Default" /> with the current configuration by calling <see cref="Load()" />.
        ///   Then replace using <see cref="Replace()" />. Then use the application configuration as you wish
        ///   <code>
        ///   ((ClientSettingsSection)ConfigReplacer.Default.ReplacedConfig
        ///      .Element("configuration")
        ///      .Element("userSettings").Element("RentaRel.Utils.Properties.Settings")
        ///      .Elements()
        ///      .First(e=>e.Attribute("name").Value == "Setting1")
        ///      .Element("value")).Value
        ///   </code>
        /// </remarks>
        public static ConfigReplacer Default = new ConfigReplacer();

        /// <summary>
        /// Caches, per configuration element type and property name, the CLR property found by
        /// FindCorrespondingProperty; lookups that found nothing are cached as null too. Static, so
        /// shared by every ConfigReplacer in the AppDomain.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> Sm_propertiesCache = new Dictionary<string, PropertyInfo>();

        /// <summary>
        /// Payload of ConfigChanged and the return value of RecheckConfig.
        /// </summary>
        public class ConfigurationChangedEventArgs : EventArgs
        {
            /// <summary>
            /// One pair per changed key, as built by Diff: (value at start, current value). Key is
            /// null for an added key and Value is null for a removed one.
            /// </summary>
            public readonly KeyValuePair<KvInfo, KvInfo>[] Changes;
            /// <summary>
            /// Path of the first node where the initially replaced XML and the freshly replaced XML
            /// differ, or null when keys changed but the resulting XML is the same.
            /// </summary>
            public readonly string UsedConfigChange;
            public ConfigurationChangedEventArgs(KeyValuePair<KvInfo, KvInfo>[] a_changes, string a_usedConfigChange)
            {
                Changes = a_changes;
                UsedConfigChange = a_usedConfigChange;
            }
        }

        /// <summary>
        /// The initial set's replaced copy of the template; null before Replace and after
        /// CleanupXmlDoc.
        /// </summary>
        public System.Xml.Linq.XDocument ReplacedConfig
        {
            get { return InitialSources.ReplacedConfig; }
        }

        /// <summary>
        /// Parameter {NODE_NAME} value. If not set explicitly, it is read from the replaced {appSettings}/{NODE_NAME} config setting.<br />
        /// If {NODE_NAME} is not found it causes no error.
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        ///   Name of table used with the config. databae. 
        ///   Defaults to 'CONFIG_KEYS' but can be overriden in case other software can also connect to the database.
        /// </summary>
        public string TableNameForConfigKeys = "CONFIG_KEYS";

        /// <summary>
        ///   If true, error will be thrown if Load() cannot load the app.config.ini file. 
        /// </summary>
        public bool IsIniFileMandatory { get; set; }

        /// <summary>
        ///   If true, error will be thrown if no database connection (centralized keys) is configured 
        ///   <code>&lt;connectionString name="<see cref="ConfigReplacer.CONFIG_CS_DB" />" ... /></code>
        /// </summary>
        public bool IsConfigDbMandatory { get; set; }

        /// <summary>
        /// Name of the connection string AppendDbReplacer uses for the key table when
        /// ConfigDbConnectionString was not assigned beforehand.
        /// </summary>
        public const string CONFIG_CS_DB = "VSFE.CONFIG_DB";
        /// <summary>
        /// appSettings key read once by EnvReplacerOrder. Its value None, First or Last, in any
        /// case, decides whether environment variables are consulted before the .ini file, after
        /// the database, or not at all.
        /// </summary>
        public const string CONFIG_ENV_ORDER = "VSFE.CONFIG_ENV_ORDER";
        /// <summary>
        /// Source names stored in KvInfo and shown by ReplacementInfo.ToString to tell where a
        /// value came from.
        /// </summary>
        public const string SRC_NAME_DB = "Database`s KEY_CONFIG";
        public const string SRC_NAME_INI = "<app>.config.ini";
        public const string SRC_NAME_STATIC_CACHE = "Static property/method from cache";
        public const string SRC_NAME_STATIC = "Static member";

        /// <summary>
        /// Value used to replace {...} references in the configuration file
        /// </summary>
        public IEnumerable<ReplacementInfo> Replacements
        {
            // Every resolution of the initial set and, once Replace switches recording on, every
            // miss. AddReplacement keeps only the latest entry per key and node name.
            get { return InitialSources.m_replacements; }
        }

        /// <summary>
        /// Filled by ReplacePropertyByMetadata with descriptions of non-string, non-Uri properties
        /// whose value still holds a {reference}. Identical messages collapse because this is a
        /// set, and the set is logged as one WARNING at the end of Replace.
        /// </summary>
        [NotNull]
        private readonly HashSet<string> m_unhandledProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Values used to replace {...} references in the configuration file and encountered
        /// as properties that cannot be replaced by this class but still need to be replaced
        /// </summary>
        public IEnumerable<string> UnhandledProperties
        {
            get { return m_unhandledProperties; }
        }

        /// <summary>
        /// Set only at the very end of Replace, after all in-memory sections were written.
        /// </summary>
        public bool IsAlreadyReplaced { get; private set; }

        /// <summary>
        /// Asked for a password when the security key read from the .ini file cannot be turned into
        /// a key; a null or empty answer makes Init rethrow the original error.
        /// </summary>
        public delegate string SecurityPasswordRequestDeleage(ConfigReplacer a_sender);

        public enum EnvReplacerOrderEnum
        {
            None, First, Last
        }

        /// <summary>
        /// Raised in Replace after the document's own keys and the .ini file were applied to the
        /// XML copy and to appSettings and connectionStrings in memory. At that point the database
        /// source is not yet attached, so handlers can still assign ConfigDbConnectionString or
        /// NodeName.
        /// </summary>
        public event LocalConfigReadyDelegate LocalConfigReady;

        /// <summary>
        /// Raised after all sources, including the database and a trailing environment source, are
        /// attached and before the full pass over the XML and in-memory sections. A handler can
        /// still call AppendKVReplacer to add a source that is consulted last.
        /// </summary>
        public event LocalConfigReadyDelegate BeforeReplaceStarts;

        public delegate void LocalConfigReadyDelegate(ConfigReplacer a_sender);

        /// <summary>
        /// Handlers must be subscribed before Load, because InitSecurityDecryptor passes the
        /// delegate as it stands at that moment.
        /// </summary>
        public event SecurityPasswordRequestDeleage SecurityPasswordRequested;

        private readonly BootstrappingLogger m_logger = new BootstrappingLogger("VSFE.ConfigReplacer");

        /// <summary>
        /// A lookup source. It receives the key text from inside the braces and the current
        /// NodeName, and returns null when it has no value, so that the next source is tried.
        /// </summary>
        public delegate ReplacementInfo ConfigReplacementDelegate(string a_key, string a_nodeName);

        /// <summary>
        /// Both source sets start with lookups in the document's own appSettings and
        /// connectionStrings. The initial caches log every severity. The current caches, which
        /// RecheckConfig may read again and again, pass on only ERROR entries, so repeated rechecks
        /// don't emit the INFO lines.
        /// </summary>
        public ConfigReplacer()
        {
            m_securityDecryptor = new SecurityDecryptor(this);
            InitialSources = new ReplacementSourceSet(this);
            CurrentSources = new ReplacementSourceSet(this);
            m_dbCacheInitial  = new DbKeysCache ((a_b, a_message) => m_logger.Log(a_b, a_message));
            m_iniCacheInitial = new IniFileCache((a_severity, a_message) => m_logger.Log(a_severity, a_message));
            m_dbCacheCurr     = new DbKeysCache ((a_severity, a_message) => { if (a_severity == LogEventArgs.SeverityEn.ERROR) m_logger.Log(a_severity, a_message); });
            m_iniCacheCurr    = new IniFileCache((a_severity, a_message) => { if (a_severity == LogEventArgs.SeverityEn.ERROR) m_logger.Log(a_severity, a_message); });
        }

        /// <summary>
        ///   Replaces the {...} references in the loaded configuration and in the in-memory configuration sections.
        /// </summary>
        public void Replace()
        {
            // OrgInlinedConfig is set by Load and cleared by CleanupXmlDoc, so this also stops a
            // Replace after cleanup.
            if (OrgInlinedConfig == null)
                throw new InvalidOperationException("This ConfigReplacer instance has never been loaded or has already been cleared");

            var replacementState = InitialSources;
            // First pass: builds a copy of the template with only appSettings and
            // connectionStrings replaced, using the sources attached in Load. It also fills
            // NodeName from VSFE.NODE_NAME and the key cache that the document lookups fall back
            // to.
            replacementState.ReplacedConfig = replacementState.LoadAndReplaceXml(OrgInlinedConfig);
            // CurrentSources gets the same cached appSettings and connectionStrings entries, so
            // the document lookups of both sets answer alike.
            CurrentSources.LoadCacheFrom(replacementState);
            // Writes these early values into ConfigurationManager. As a result, the VSFE.CONFIG_DB
            // connection string that AppendDbReplacer reads below already has its references
            // resolved from the .ini file or environment.
            ReplaceAppSettingsInMem(replacementState);
            ReplaceConnectionStringsSectionInMem(replacementState);
            // Misses are recorded only from here on. This way
            // ThrowForMissingConfigurationReplacements reports keys the complete source chain
            // could not resolve, not those missing in the partial first pass.
            replacementState.m_recordMissingReplacements = true;

            LocalConfigReady?.Invoke(this);

            // The database is appended after the .ini source, so a key present in both resolves
            // from the .ini file; the document's own appSettings and connectionStrings still come
            // first.
            AppendDbReplacer();
            if (EnvReplacerOrder == EnvReplacerOrderEnum.Last)
                AppendEnvReplacer();

            BeforeReplaceStarts?.Invoke(this);

            // Full pass over the whole replaced copy, now with every source attached.
            ReplaceConfigValuesByXml(replacementState, replacementState.ReplacedConfig.Root, true);
            // Second in-memory pass; null-conditional references that stay unresolved are now
            // replaced by empty strings.
            ReplaceAppSettingsInMem(replacementState, true);
            ReplaceConnectionStringsSectionInMem(replacementState, true);
            // Sections other than appSettings and connectionStrings get only this final pass, and
            // are changed through their ConfigurationElement properties.
            ReplaceOtherSectionsInMem(replacementState, true);
            IsAlreadyReplaced = true;

            var replacements = replacementState.m_replacements;
            // One entry per line, each formatted by ReplacementInfo.ToString, which hides values
            // marked sensitive behind a question mark.
            if (replacements.Any())
                m_logger.Log(LogEventArgs.SeverityEn.INFO, "Replacements: " + replacements.Count + ":\r\n~ " + string.Join("\r\n~ ", replacements));
            if (m_unhandledProperties.Count > 0)
                m_logger.Log(LogEventArgs.SeverityEn.WARNING, string.Join("\r\n", m_unhandledProperties));
        }

        public void ThrowForMissingConfigurationReplacements()
        {
            // IsError is set only by TryAddMissing, for misses that neither match
            // AllowedMissingKeys nor were written as {KEY?}.
            var missingReplacements = InitialSources.m_replacements.Where(r => r.IsError).ToList();
            if (missingReplacements.Count == 0)
                return;

            var message = new StringBuilder("Missing replacements for configuration\n");
            foreach (var missing in missingReplacements)
            {
                // Where holds the line and XML path of the referencing node when that node was
                // known.
                if (missing.Where != null)
                    message.AppendLine(string.Format("Missing replacement for key value {0} at {1}.", missing.Key, missing.Where));
                else
                    message.AppendLine(string.Format("Missing replacement for key value {0}.", missing.Key));
            }
            throw new ConfigurationErrorsException(message.ToString());
        }

        /// <summary>
        /// Frees the XML trees after use. Afterwards Replace throws, Save does nothing, and
        /// RecheckConfig rebuilds both documents from the template file on each call.
        /// </summary>
        public void CleanupXmlDoc()
        {
            OrgInlinedConfig = null;
            CurrentSources.ReplacedConfig = null;
            InitialSources.ReplacedConfig = null;
        }

        [NotNull]
        public IConfigKvProviderWithSensitive GetInitialKeysProvider()
        {
            // Created lazily over the initial .ini and database caches. It reads them at query
            // time, so it reflects whatever they hold then.
            return m_initialKeysProvider ?? (m_initialKeysProvider = new KeyProvider(m_iniCacheInitial, m_dbCacheInitial));
        }

        [NotNull]
        public IConfigKvProviderWithSensitive GetCurrentKeysProvider()
        {
            // Same over the current caches, so after RecheckConfig it returns the re-read values.
            return m_currentKeysProvider ?? (m_currentKeysProvider = new KeyProvider(m_iniCacheCurr, m_dbCacheCurr));
        }

        public event EventHandler<ConfigurationChangedEventArgs> ConfigChanged;

        private void OnConfigChanged(ConfigurationChangedEventArgs a_e)
        {
            if (ConfigChanged != null)
            {
                ConfigChanged(this, a_e);
            }
        }

        /// <summary>
        ///   Re-read ini file and database config. and if changed - report it
        /// </summary>
        /// <returns> New configuration changes or null if no config changes</returns>
        public ConfigurationChangedEventArgs RecheckConfig()
        {
            // Sum of the per-entry hashes of both current caches, taken before the re-read. If the
            // sum is equal afterwards, nothing else is computed and null is returned.
            var cacheCurrentHash = CurrentCacheContentHash;
            
            // The database is re-read only if a connection string is known, which AppendDbReplacer
            // provides during Replace. The .ini file is re-read only if it still exists; otherwise
            // the previous current data stays.
            if (IsDbConfigured)
            {
                m_dbCacheCurr.Read(ConfigDbConnectionString, TableNameForConfigKeys, NodeName);
            }
            if (File.Exists(m_iniFile)) m_iniCacheCurr.Read(m_iniFile);
          
            if (cacheCurrentHash == CurrentCacheContentHash) 
                return null;
            
            // Diffs the fixed initial caches, not the previous recheck, against the re-read ones.
            // Changes therefore lists everything that differs from the start, including changes
            // already reported by earlier rechecks.
            var dbConfigChanges = Diff(m_dbCacheInitial, m_dbCacheCurr);
            var allConfigChanges = Diff(m_iniCacheInitial, m_iniCacheCurr)
                .Concat(dbConfigChanges)
                .ToArray();

            // Replace keeps the initial document. After CleanupXmlDoc it is null and is rebuilt
            // here without being stored back; with OrgInlinedConfig also null, LoadAndReplaceXml
            // reloads the template file.
            var inlinedXmlInit = InitialSources.ReplacedConfig;
            if(inlinedXmlInit == null)
            {
                inlinedXmlInit = InitialSources.LoadAndReplaceXml(OrgInlinedConfig);
                ReplaceConfigValuesByXml(InitialSources, inlinedXmlInit.Root, true);
            }

            // Replace stores no document for CurrentSources, so here it is built from the template
            // through the re-read caches.
            var inlinedXmlCurr = CurrentSources.ReplacedConfig;
            if (inlinedXmlCurr == null)
            {
                inlinedXmlCurr = CurrentSources.LoadAndReplaceXml(OrgInlinedConfig);
                ReplaceConfigValuesByXml(CurrentSources, inlinedXmlCurr.Root, true);
            }

            // AreEqual returns null when both trees match; otherwise its Actual node gives the
            // path reported as UsedConfigChange.
            var xmlDiff = inlinedXmlInit.Root.AreEqual(inlinedXmlCurr.Root);
            var strXmlDiff = xmlDiff == null ? null : xmlDiff.Actual.GetPath();

            // No event and a null result only when neither a key nor the replaced XML differs. A
            // changed key that no reference uses still raises ConfigChanged.
            var changeArgs = allConfigChanges.Length == 0 && strXmlDiff == null ? null : 
                new ConfigurationChangedEventArgs(allConfigChanges, strXmlDiff);
            
            if (changeArgs != null)
                OnConfigChanged(changeArgs);
            return changeArgs;
        }


        /// <summary>
        ///   Returns keys present in <paramref name="a_currentCache" /> but not in <paramref name="a_cacheAtStart" />,
        ///     keys removed since the start, and keys whose values differ. For differing values, pairs in the sequence consist of a pair of 
        ///     KvInfo-s from <paramref name="a_cacheAtStart" /> and <paramref name="a_currentCache" />,
        ///     for new keys there is no KVInfo-s from <paramref name="a_cacheAtStart" />.
        /// </summary>
        public static IEnumerable<KeyValuePair<KvInfo, KvInfo>> Diff(IConfigKVProvider a_cacheAtStart, IConfigKVProvider a_currentCache)
        {
            var keysAtStart = a_cacheAtStart.GetAllKeys();
            var keysAtTheEnd = a_currentCache.GetAllKeys();
            // Key names compare case-insensitively. Example: start {A=1, B=2, C=3}, now {a=1, B=5,
            // D=4} gives added (null, D=4), removed (C=3, null) and edited (B=2, B=5); A and a
            // count as the same unchanged key.
            var addedKeys = keysAtTheEnd
                .Except(keysAtStart, StringComparer.OrdinalIgnoreCase)
                .Select(n=>new KeyValuePair<KvInfo, KvInfo>(null, a_currentCache.GetKV(n)))
                .ToList();
            var removedKeys = keysAtStart
                .Except(keysAtTheEnd, StringComparer.OrdinalIgnoreCase)
                .Select(d=>new KeyValuePair<KvInfo, KvInfo>(a_cacheAtStart.GetKV(d), null))
                .ToList();
            // Values compare with ordinal string equality, so a change of letter case alone counts
            // as an edit. A key for which GetKV returns null on either side is dropped.
            var editedKeys = keysAtStart
                .Intersect(keysAtTheEnd, StringComparer.OrdinalIgnoreCase)
                .Select(k => new KeyValuePair<KvInfo, KvInfo>(a_cacheAtStart.GetKV(k), a_currentCache.GetKV(k)))
                .Where(kvp => kvp.Key != null && kvp.Value != null && kvp.Key.Value != kvp.Value.Value)
                .ToList();
            return addedKeys.Concat(removedKeys).Concat(editedKeys);
        }

        internal void AppendDbReplacer()
        {
            // An explicitly assigned ConfigDbConnectionString wins. Otherwise the in-memory
            // VSFE.CONFIG_DB entry is taken, already replaced by the first in-memory pass.
            if (ConfigDbConnectionString == null)
                ConfigDbConnectionString = ConfigurationManager.ConnectionStrings[CONFIG_CS_DB];

            if (IsDbConfigured)
            {
                // Read throws ApplicationException if the table cannot be queried, so a configured
                // but unreachable database stops Replace.
                m_dbCacheInitial.Read(ConfigDbConnectionString, TableNameForConfigKeys, NodeName);
                InitialSources.AppendKVReplacer(
                    new ReplacementSource(m_dbCacheInitial.GetReplacer(), a_isExternalSource: true));
                
                // The current cache starts with the very dictionary the initial cache just read.
                // Its own Read later swaps in a new dictionary, which leaves the initial data
                // intact for Diff.
                m_dbCacheCurr.NodeName = NodeName;
                m_dbCacheCurr.ReplaceData(m_dbCacheInitial.Data);
                CurrentSources.AppendKVReplacer(
                    new ReplacementSource(m_dbCacheCurr.GetReplacer(), a_isExternalSource: true) );
            }
            else
            {
                // Without a connection string the database is skipped with a warning, unless
                // IsConfigDbMandatory requires it.
                if (IsConfigDbMandatory)
                    throw new InvalidOperationException(
                        "Connection string for the central config. database is not set, keys-values will not be read from the database. Usually this connection string is set by the ConnectionString named '" + CONFIG_CS_DB + "'");
                m_logger.Log(LogEventArgs.SeverityEn.WARNING,
                    "Connection string for the central config. database is not set, keys-values will not be read from the database. Usually this connection string is set by the ConnectionString named '" + CONFIG_CS_DB + "'");
            }
        }

        /// <summary>
        /// True only when a connection string with non-empty text is known; a missing
        /// VSFE.CONFIG_DB entry leaves ConfigDbConnectionString null.
        /// </summary>
        bool IsDbConfigured { get { return !string.IsNullOrEmpty(ConfigDbConnectionString?.ConnectionString); } }

        /// <summary>
        /// Searches the template's top four element levels for configuration sections by
        /// slash-joined path, e.g. system.net, then system.net/mailSettings, then
        /// system.net/mailSettings/smtp. The first path that ConfigurationManager returns as a
        /// ConfigurationSection is replaced through its metadata, and its subtree is not searched
        /// further. appSettings and connectionStrings are skipped because the two in-memory methods
        /// above handle them.
        /// </summary>
        internal void ReplaceOtherSectionsInMem(ReplacementSourceSet a_rs, bool a_setEmptyIfNullConditionalNotReplaced)
        {
            //sections other than just appSettings and connectionStrings and reference top-levers sections directly, e.g. {serviceModel}
            //System.ServiceModel.Configuration.ServicesSection works because directly {serviceModel} is used to reference the section
            //<behavior> subsection of {serviceModel} is named "serviceBehaviors" so the top-level search did not work,
            //a recursive one would be closer to handle all *Section references:

            foreach (var serviceModelElement in OrgInlinedConfig.Root.Elements())
            {
                //named exceptions:
                if (serviceModelElement.Name.LocalName == "appSettings" || serviceModelElement.Name.LocalName == "connectionStrings")
                    continue;
                ConfigurationSection serviceModelSection;
                if (TryGetSection(serviceModelElement.Name.LocalName, out serviceModelSection))
                {
                    ReplaceSectionByMetadata(a_rs, serviceModelSection, serviceModelElement, a_setEmptyIfNullConditionalNotReplaced);
                    continue;
                }

                foreach (var childSectionEl in serviceModelElement.Elements())
                {
                    ConfigurationSection childSection;
                    if (TryGetSection(serviceModelElement.Name.LocalName + "/" + childSectionEl.Name.LocalName, out childSection))
                    {
                        ReplaceSectionByMetadata(a_rs, childSection, childSectionEl, a_setEmptyIfNullConditionalNotReplaced);
                        continue;
                    }

                    foreach (var grandChildElement in childSectionEl.Elements())
                    {
                        ConfigurationSection nextSection;
                        if (TryGetSection(serviceModelElement.Name.LocalName + "/" + childSectionEl.Name.LocalName + "/" + grandChildElement.Name.LocalName, out nextSection))
                        {
                            ReplaceSectionByMetadata(a_rs, nextSection, grandChildElement, a_setEmptyIfNullConditionalNotReplaced);
                            continue;
                        }

                        foreach (var grandChildSect in grandChildElement.Elements())
                        {
                            ConfigurationSection lastLevelSection;
                            if (TryGetSection(serviceModelElement.Name.LocalName + "/" + childSectionEl.Name.LocalName + "/" + grandChildElement.Name.LocalName + "/" + grandChildSect.Name.LocalName, out lastLevelSection))
                            {
                                ReplaceSectionByMetadata(a_rs, lastLevelSection, grandChildSect, a_setEmptyIfNullConditionalNotReplaced);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the section is absent or its handler yields something other than a
        /// ConfigurationSection. Any exception from ConfigurationManager becomes a
        /// ConfigurationErrorsException naming the section path, so a broken section stops Replace.
        /// </summary>
        private bool TryGetSection(string a_sectionName, out ConfigurationSection a_configurationSection)
        {
            try
            {
                a_configurationSection = ConfigurationManager.GetSection(a_sectionName) as ConfigurationSection;
                return a_configurationSection != null;                    
            }
            catch (Exception e)
            {
                throw new ConfigurationErrorsException(string.Format("Exception occured while reading configuration section {0}: {1}", a_sectionName, e), e);
            }
        }

        /// <summary>
        /// Sets an appSettings value in memory. Mono hands out a new read-only copy of AppSettings on
        /// every read, so there the value goes into the loaded configuration's section instead.
        /// </summary>
        private static void SetAppSetting(string a_key, string a_value)
        {
            // Reads the private configSystem field of ConfigurationManager. Where that field or
            // its Configuration property does not exist, the chain yields null and the plain
            // AppSettings indexer is used.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            var configurationPI = configSystem?.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (configurationPI == null)
                ConfigurationManager.AppSettings[a_key] = a_value;
            else
                ((System.Configuration.Configuration)configurationPI.GetValue(configSystem)).AppSettings.Settings[a_key].Value = a_value;
        }

        internal void ReplaceAppSettingsInMem(ReplacementSourceSet a_rs, bool a_setEmptyIfNullConditionalNotReplaced = false)
        {
            // Elements and VCONFIG comments come from the template (OrgInlinedConfig), while the
            // value being mapped is the one ConfigurationManager holds in memory.
            var addElements = OrgInlinedConfig.Root.Element("appSettings");
            if (addElements == null) return;

            // Only keys ConfigurationManager already holds are updated; an <add> in the template
            // with no in-memory counterpart is not added.
            var appSettingsKeys = ConfigurationManager.AppSettings.AllKeys;
            foreach (var appSettingKey in appSettingsKeys)
            {
                // The key comparison is ordinal and case-sensitive; with duplicate <add> elements
                // for one key, the first one's comments are used.
                var configAdd = addElements.Elements().FirstOrDefault(e => e.Attribute("key") != null && e.Attribute("key").Value == appSettingKey);
                if (configAdd != null)
                {
                    var kvInstructions = ParseProcessingInstructionComments(configAdd);
                    // Maps references in the current in-memory value, e.g. "{DB_HOST}:1433" with
                    // DB_HOST=srv1 in the .ini file becomes "srv1:1433". On the second pass the
                    // value was already mapped once, so only references still left are resolved.
                    SetAppSetting(appSettingKey, GetMapped(a_rs, configAdd, ConfigurationManager.AppSettings[appSettingKey], false, null,
                        a_setEmptyIfNullConditionalNotReplaced));

                    string newMappedValue;
                    // A VCONFIG comment such as <!-- VCONFIG value={SERVICE_URL} --> inside the
                    // <add> replaces the value entirely. Its mapping is flagged as
                    // instruction-driven for ThrowIfXmlProcInstrReplacementsMiss.
                    if (kvInstructions.TryGetValue("value", out newMappedValue))
                    {
                        SetAppSetting(appSettingKey, GetMapped(a_rs, configAdd, newMappedValue, true, null,
                            a_setEmptyIfNullConditionalNotReplaced));
                    }
                }
            }
        }

        internal void ReplaceConnectionStringsSectionInMem(ReplacementSourceSet a_rs, bool a_setEmptyIfNullConditionalNotReplaced = false)
        {
            var xmlConnStrings = OrgInlinedConfig.Root.Element("connectionStrings");
            if (xmlConnStrings == null) return;

            // Clears the collection's private bReadOnly flag so the indexer setter below is
            // allowed, and sets it again after the loop. If the field does not exist, the ?. skips
            // both writes.
            var readonlyFI = typeof(ConfigurationElementCollection).GetField("bReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
            readonlyFI?.SetValue(ConfigurationManager.ConnectionStrings, false);

            for (int i=0; i<ConfigurationManager.ConnectionStrings.Count; ++i)
            {
                var connStrMem = ConfigurationManager.ConnectionStrings[i];
                // Matches on the template's name attribute, ordinal and case-sensitive.
                var connStrNode = xmlConnStrings.Elements().FirstOrDefault(e => e.Attribute("name") != null && e.Attribute("name").Value == connStrMem.Name);
                if (connStrNode != null)
                {
                    var kvInstructions = ParseProcessingInstructionComments(connStrNode);

                    string connectionString, providerName;
                    // Both connectionString and providerName may contain references; VCONFIG
                    // comments with connectionString= or providerName= replace the respective
                    // value.
                    connectionString = GetMapped(a_rs, connStrNode, connStrMem.ConnectionString, false, null, a_setEmptyIfNullConditionalNotReplaced);
                    providerName = GetMapped(a_rs, connStrNode, connStrMem.ProviderName, false, null, a_setEmptyIfNullConditionalNotReplaced);

                    string newMappedValue;
                    if (kvInstructions.TryGetValue("connectionString", out newMappedValue))
                        connectionString = GetMapped(a_rs, connStrNode, newMappedValue, true, null,
                            a_setEmptyIfNullConditionalNotReplaced);
                    if (kvInstructions.TryGetValue("providerName", out newMappedValue))
                        providerName = GetMapped(a_rs, connStrNode, newMappedValue, true, null,
                            a_setEmptyIfNullConditionalNotReplaced);

                    // The entry is replaced rather than mutated, because ConnectionStringSettings
                    // from the loaded collection is also read-only.
                    // Mono's entries are not read-only (and its indexer setter does not work), so
                    // there they are changed in place.
                    if (!connStrMem.IsReadOnly()) { connStrMem.ConnectionString = connectionString; connStrMem.ProviderName = providerName; }
                    else
                    ConfigurationManager.ConnectionStrings[i] =
                        new ConnectionStringSettings(connStrMem.Name, connectionString, providerName);
                }
            }
            readonlyFI?.SetValue(ConfigurationManager.ConnectionStrings, true);
        }

        public bool Load(string a_appConfigPath = null)
        {
            // APP_CONFIG_FILE is the AppDomain's configuration file path, e.g. ending in
            // MyApp.exe.config.
            m_orgConfigFilePath = a_appConfigPath ?? (string)AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE");
            m_orgConfigDir = Path.GetDirectoryName(m_orgConfigFilePath);
            // Save keeps the original configuration beside it as the template before writing the
            // merged values over it. Until then the configuration file itself is the template.
            m_orgTemplateConfigPath = m_orgConfigFilePath + ".template";
            // Example: for MyApp.exe.config the template is MyApp.exe.config.template if that
            // exists, else the config file itself.
            if (!File.Exists(m_orgTemplateConfigPath))
                m_orgTemplateConfigPath = m_orgConfigFilePath;

            m_logger.Log(LogEventArgs.SeverityEn.WARNING, "Reading config template from " + m_orgTemplateConfigPath);
            // The template is loaded with whitespace and line info preserved, so Save can write
            // the result back with its layout and missing keys can be reported with line numbers.
            OrgInlinedConfig = LoadAndInlineXmlConfig(m_orgTemplateConfigPath);
            if (OrgInlinedConfig == null)
                return false;

            // EnvReplacerOrder is read here, before any replacement, from the raw in-memory
            // appSettings. With First, environment variables are tried before the .ini file and
            // the database.
            if(EnvReplacerOrder == EnvReplacerOrderEnum.First)
                AppendEnvReplacer();

            // The .ini source is attached here and the database only later in Replace, so
            // LocalConfigReady handlers run with .ini values applied but without the database.
            AppendIniFileReplacer();

            return true;
        }

        private static XDocument LoadAndInlineXmlConfig(string a_xmlFilePath)
        {
            // XDocument.Load throws when the file is missing or is not well-formed XML.
            var doc = XDocument.Load(a_xmlFilePath, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
            InlineSections(doc?.Root, Path.GetDirectoryName(a_xmlFilePath));
            return doc;
        }

        public EnvReplacerOrderEnum EnvReplacerOrder
        {
            get
            {
                // Resolved once and cached; an assigned value prevents the lookup. Enum.Parse
                // accepts names in any case and also numeric strings, e.g. "2" gives Last, and
                // throws ArgumentException for unknown names.
                if (!_EnvReplacerOrder.HasValue)
                {
                    var strVal = ConfigurationManager.AppSettings[CONFIG_ENV_ORDER];
                    if (string.IsNullOrWhiteSpace(strVal))
                    {
                        _EnvReplacerOrder = EnvReplacerOrderEnum.None;
                    }
                    else
                    {
                        _EnvReplacerOrder = (EnvReplacerOrderEnum)Enum.Parse(typeof(EnvReplacerOrderEnum), strVal, ignoreCase: true);
                    }
                }
                return _EnvReplacerOrder.Value;
            }
            set { _EnvReplacerOrder = value; }
        }

        public void AppendEnvReplacer()
        {
            // Added to both source sets at their current end, so its position depends on when this
            // is called: in Load it comes before the .ini source, in Replace after the database.
            AppendKVReplacer(new ReplacementSource(EnvReplacerFunc, a_isExternalSource: false));
        }

        private static ReplacementInfo EnvReplacerFunc(string a_key, string a_nodeName)
        {
            // The variable name is exactly the reference text, e.g. {TEMP} reads TEMP, under the
            // platform's case rules for environment variables.
            var value = System.Environment.GetEnvironmentVariable(a_key);
            if (value != null)
                return new ReplacementInfo(a_key, null, new KvInfo(a_key, null, "Environment", value), null);
            return null;
        }

        private void AppendIniFileReplacer()
        {
            // Example: MyApp.vshost.exe.config tries MyApp.vshost.exe.config.ini, then
            // MyApp.exe.config.ini, so a debug host process shares the application's .ini file.
            m_iniFile = m_orgConfigFilePath + ".ini";
            if (!File.Exists(m_iniFile))
                m_iniFile = m_orgConfigFilePath.Replace(".vshost", "") + ".ini";
            
            if (File.Exists(m_iniFile))
            {
                m_iniCacheInitial.Read(m_iniFile);
                // .ini values count as belonging to this application, not as an external source.
                InitialSources.AppendKVReplacer(new ReplacementSource(m_iniCacheInitial.GetReplacer(), a_isExternalSource: false));

                // The current cache shares the initial dictionary until RecheckConfig reads the
                // file into a new one.
                m_iniCacheCurr.ReplaceData(m_iniCacheInitial.Data);
                CurrentSources.AppendKVReplacer(new ReplacementSource(m_iniCacheCurr.GetReplacer(), a_isExternalSource: false));
                
                // The security key comes only from the initial .ini data; without it, encrypted
                // values pass through undecrypted.
                InitSecurityDecryptor(m_iniCacheInitial.Data);
            }
            else if (IsIniFileMandatory)
            {
                throw new InvalidOperationException("ConfigReplacer: No App.config.ini file found.");
            }
            else
            {
                m_logger.Log(LogEventArgs.SeverityEn.WARNING, "Not using an .ini config source, file not found: " + m_iniFile);
            }
        }

        private void InitSecurityDecryptor(Dictionary<string, KvInfo> a_data)
        {
            KvInfo securityKey;
            // If the .ini data has no common.param.security_key, the decryptor stays without a
            // key.
            if (a_data.TryGetValue(SecurityDecryptor.CONFIG_SECURITY_KEY_NAME, out securityKey))
                m_securityDecryptor.Init(securityKey.Value, SecurityPasswordRequested);
        }

        private void ReplaceSectionByMetadata(ReplacementSourceSet a_rs, ConfigurationElement a_configObj, XElement a_sectionElement, bool a_setEmptyIfNullConditionalNotReplaced)
        {
            // Elements whose ElementInformation.Source is null were not read from a file and are
            // skipped. The three element types listed are the exception and are handled even then.
            if (a_configObj.ElementInformation.Source == null && !(a_configObj is ServiceBehaviorElement) &&
                !(a_configObj is EndpointBehaviorElement) && !(a_configObj is SmtpNetworkElement))
                return;

            // Clears the private _bReadOnly flag of ConfigurationElement so that property setters
            // accept values, and sets it again after all properties were processed.
            Sm_elementReadonlyFI.SetValue(a_configObj, false);
            // VCONFIG comments of this element map properties by name, e.g. <!-- VCONFIG
            // address={SVC_URL} --> inside an <endpoint>.
            var kvInstructions = ParseProcessingInstructionComments(a_sectionElement);

            // Nested elements and collections recurse, and scalar properties are mapped.
            foreach (PropertyInformation propertyInfo in a_configObj.ElementInformation.Properties)
            {
                ReplacePropertyByMetadata(a_rs, a_configObj, a_sectionElement, propertyInfo, kvInstructions, a_setEmptyIfNullConditionalNotReplaced);
            }

            Sm_elementReadonlyFI.SetValue(a_configObj, true);
        }

        private void ReplacePropertyByMetadata(ReplacementSourceSet a_rs, ConfigurationElement a_configObj,
            XElement a_sectionElement, PropertyInformation propertyInfo, Dictionary<string, string> instructions, bool a_setEmptyIfNullConditionalNotReplaced)
        {
            // An empty property name denotes a default collection, whose items sit directly in
            // this element. Otherwise the property is looked for both as a child element and as an
            // attribute of that name.
            var propertySectionElement = string.IsNullOrEmpty(propertyInfo.Name) ?
                a_sectionElement : a_sectionElement.Elements().FirstOrDefault(e => e.Name.LocalName == propertyInfo.Name);
            var propertySimpleAttribute = a_sectionElement.Attributes().FirstOrDefault(e => e.Name.LocalName == propertyInfo.Name);

            // A named property that appears neither as a child element nor as an attribute in the
            // template is left as it is.
            if (!string.IsNullOrEmpty(propertyInfo.Name) && propertySectionElement == null && propertySimpleAttribute == null)
            {
                return;
            }

            var collectionProperty = propertyInfo.Value as ConfigurationElementCollection;
            if (collectionProperty != null)
            {
                // Items read from a file are preferred; if none has a source, all items are used.
                var definedSections = collectionProperty
                    .OfType<ConfigurationElement>()
                    .Where(e => e.ElementInformation.Source != null)
                    .ToList();
                if (definedSections.Count == 0)
                    definedSections = collectionProperty.OfType<ConfigurationElement>().ToList();
                if (definedSections.Count == 0)
                    return;
                if (propertySectionElement == null) throw new InvalidOperationException("Collection element " + propertyInfo.Name + " not found in " + a_sectionElement.GetPath());

                // XML children are paired with collection items by position, skipping <clear>
                // elements. For example, two <endpoint> children pair with the first two items in
                // collection order.
                var xmlSections = propertySectionElement
                    .Elements()
                    .Where(p => !string.Equals(p.Name.LocalName, "clear", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                int i = 0;
                foreach (var configSection in definedSections)
                {

                    ReplaceSectionByMetadata(a_rs, configSection, xmlSections.Skip(i++).FirstOrDefault(), a_setEmptyIfNullConditionalNotReplaced);
                }
                return;
            }

            var childConfigProperty = propertyInfo.Value as ConfigurationElement;
            if (childConfigProperty != null)
            {
                // A child element not read from a file has nothing in the template to map.
                if (childConfigProperty.ElementInformation.Source == null) return;
                if (propertySectionElement == null) throw new InvalidOperationException("Child element " + propertyInfo.Name + " not found in " + a_sectionElement.GetPath());
                ReplaceSectionByMetadata(a_rs, childConfigProperty, propertySectionElement, a_setEmptyIfNullConditionalNotReplaced);
                return;
            }

            // Scalars are handled only if this element carries VCONFIG comments or the current
            // value contains a {reference} not preceded by '$'.
            var propertyIsReference = Sm_curlyReference.IsMatch(Convert.ToString(propertyInfo.Value));
            if (instructions.Count == 0 && !propertyIsReference)
                return;

            Action<object> setValueAction = null;

            // The setter comes from the CLR property whose ConfigurationProperty attribute has
            // this name, and is invoked with the converted value.
            var scalarPropertyInfo = FindCorrespondingProperty(a_configObj, propertyInfo.Name);
            if (scalarPropertyInfo != null)
            {
                setValueAction = a_newValue =>
                    {
                        var setMethod = scalarPropertyInfo.GetSetMethod();
                        if (setMethod == null)
                            throw new InvalidOperationException(
                                $"VSFE.ConfigReplacer: Configuration property '{propertyInfo.Name}' in type {a_configObj.GetType().FullName} does not have a setter, cannot reconfigure.");
                        setMethod.Invoke(a_configObj, new[] {a_newValue});
                    };
            }

            if (setValueAction == null && propertyInfo.Value is string)
            {
                // Fallback for string properties without a matching attribute: a
                // NameValueCollection property named Parameters receives the value under the
                // property's name.
                var parametersPropertyInfo = FindCorrespondingProperty(a_configObj, "Parameters", false);
                if (parametersPropertyInfo != null && parametersPropertyInfo.PropertyType == typeof(NameValueCollection))
                    setValueAction = a_newValue =>
                    {
                        var nameValueCollection = parametersPropertyInfo.GetValue(a_configObj) as NameValueCollection;
                        if (nameValueCollection != null)
                            nameValueCollection[propertyInfo.Name] = a_newValue as string;
                    };
            }

            // With neither a setter nor a Parameters collection, the property is logged as a
            // warning and skipped.
            if (setValueAction == null)
            {
                m_logger.Log(LogEventArgs.SeverityEn.WARNING,
                    "ConfigurationPropertyAttribute not found for property " + a_configObj.GetType().FullName +
                    "." + propertyInfo.Name + " of type " + propertyInfo.Type + " at " + a_sectionElement.GetPath());
                return;
            }

            try
            {
                string mapping;
                // A VCONFIG instruction applies only when the element also has an attribute of
                // that name. The mapped string is converted to the property type by the property's
                // TypeConverter.
                if (a_sectionElement.Attribute(propertyInfo.Name) != null && instructions.TryGetValue(propertyInfo.Name, out mapping))
                {
                    var mapped = GetMapped(a_rs, a_sectionElement, mapping, true, null, a_setEmptyIfNullConditionalNotReplaced);
                    TrySetParam(setValueAction, propertyInfo.Value, propertyInfo.Converter.ConvertFrom(mapped));
                }
                else if (propertyInfo.Value is string || propertyInfo.Value is Uri)
                {
                    string mapped = GetMapped(a_rs, a_sectionElement, propertyInfo.Value.ToString(), false, null, a_setEmptyIfNullConditionalNotReplaced);
                    TrySetParam(setValueAction, propertyInfo.Value, propertyInfo.Converter.ConvertFrom(mapped));
                }
                else if (propertyIsReference)
                {
                    m_unhandledProperties.Add("Cannot handle property " + a_configObj.GetType().FullName + "." + propertyInfo.Name +
                                              " of type " + propertyInfo.Type + " at " + a_sectionElement.GetPath());
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing setter or a failed conversion, becomes an
                // InvalidOperationException with the original message, the property and the XML
                // path. The original exception is not attached as inner exception.
                throw new InvalidOperationException(e.Message + " - while setting configuration property " + a_configObj.GetType().FullName +
                    "." + propertyInfo.Name + " of type " + propertyInfo.Type + " at " + a_sectionElement.GetPath());
            }
        }

        /// <summary>
        /// Returns false without calling the setter when old and new values are the same reference
        /// or Equals in either direction, e.g. old "srv1" and mapped "srv1" leave the property
        /// untouched. With a_compare false the setter runs unconditionally.
        /// </summary>
        private static bool TrySetParam(Action<object> a_setValueAction, object a_oldValue, object a_newValue, bool a_compare = true)
        {
            if (a_compare)
            {
                if (a_oldValue == a_newValue)
                    return false;
                if (a_oldValue != null && (a_oldValue.Equals(a_newValue)))
                    return false;
                if (a_newValue != null && (a_newValue.Equals(a_oldValue)))
                    return false;
            }
            a_setValueAction(a_newValue);
            return true;
        }

        private static PropertyInfo FindCorrespondingProperty(ConfigurationElement a_configObj, string a_propertyName, bool a_searchAttributes = true)
        {
            var cacheKey = a_configObj.GetType().FullName + " " + a_propertyName;
            PropertyInfo result;
            if (!Sm_propertiesCache.TryGetValue(cacheKey, out result))
            {
                Sm_propertiesCache[cacheKey] = result =
                    a_configObj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Select(pi => new { pi, ATTR = pi.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true) })
                        .Where(a =>
                        {
                            // With a_searchAttributes false, the CLR property name itself must
                            // match. Otherwise only the name in the first ConfigurationProperty
                            // attribute is compared, case-sensitively.
                            if (!a_searchAttributes)
                                return a.pi.Name == a_propertyName;
                            if (a.ATTR != null && a.ATTR.Length > 0)
                            {
                                return ((ConfigurationPropertyAttribute)a.ATTR[0]).Name == a_propertyName;
                            }
                            return false;
                        })
                        .Select(a => a.pi)
                        .FirstOrDefault();
            }
            return result;
        }

        /// <summary>
        /// Collects VCONFIG comments that are direct children of the element into a
        /// target-to-mapping dictionary. For example, &lt;!-- VCONFIG value = {URL} --&gt; yields
        /// the entry "value" with "{URL}" plus any trailing spaces of the comment. A comment
        /// without a target name, such as "VCONFIG ={X}", yields the empty key.
        /// </summary>
        private static Dictionary<string, string> ParseProcessingInstructionComments(XElement a_sectionElement)
        {
            var instructions = a_sectionElement.Nodes().OfType<XComment>()
                .Select(GetVConfigOrNull)
                .Where(x => x != null).ToList();
            var result = new Dictionary<string, string>();
                
            foreach (var m in instructions.Select(s=>_keyVal.Match(s)).Where(m=>m.Success))
            {
                var instructedAttributeName = m.Groups["target"] == null ? "" : m.Groups["target"].Value;
                var mappedValue = m.Groups["toMap"].Value;
                // A repeated target trips a Debug.Assert in debug builds; the later comment's
                // value is kept.
                if (result.ContainsKey(instructedAttributeName))
                    Debug.Assert(false, "ConfigReplacer: Comment instruction {0}= defined twice, only the last is considered");
                result[instructedAttributeName] = mappedValue;
            }
            return result;
        }

        private static string GetVConfigOrNull(XComment a_arg)
        {
            // Comments that do not start, after optional whitespace, with VCONFIG and a space (in
            // any case) return null. For matches, the rest of the comment after that prefix is
            // returned.
            if (a_arg == null || string.IsNullOrEmpty(a_arg.Value)) return null;
            var configMatch = _vconfig.Match(a_arg.Value);
            if (!configMatch.Success) return null;
            //return Config content
            return a_arg.Value.Substring(configMatch.Length);
        }

        /// <summary>
        /// Unanchored: the word directly before the first '=' becomes target, and everything after
        /// the '=' and its following spaces becomes toMap.
        /// </summary>
        private static readonly Regex _keyVal = new Regex(@"(?'target'\w+)?\s*=\s*(?'toMap'.*)",
            RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);

        private static readonly Regex _vconfig = new Regex(@"^\s*VCONFIG ",
            RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);

        /// <summary>
        /// References whose key matches one of these patterns are not counted as errors when
        /// unresolved; the default pattern covers keys made only of '#' characters. The list itself
        /// is mutable, so callers can add patterns before Replace.
        /// </summary>
        public static readonly List<Regex> AllowedMissingKeys = new List<Regex>
        {
            new Regex(@"^#+$", RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture)
        };

        /// <summary>
        /// AppDomain-wide cache of evaluated {#Type.Member} values, keyed by the reference text.
        /// Once a member was evaluated, later references reuse that first result.
        /// </summary>
        private static readonly Dictionary<string, string> m_staticReplacements = new Dictionary<string, string>();

        /// <summary>
        /// Matches ternaries such as IsHttps({URL}) ? 'https' : {FALLBACK}: a function name, then
        /// three operands, each a balanced {reference} or a single-quoted literal, with free
        /// whitespace between tokens.
        /// </summary>
        public static readonly Regex Sm_trenaryRgx = new Regex(
            @"(?<func>\w+) \s* \( \s* " + StrOrRefRgx(1) + @" \s* \) \s* \? \s* " + StrOrRefRgx(2) + @" \s* : \s* " + StrOrRefRgx(3),
            RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

        /// <summary>
        /// Functions usable in ternaries, looked up by method name.
        /// </summary>
        private static readonly Func<string, bool>[] Sm_trenaryFunctions = { IsHttps, IsEmpty, IsBraced, IsTrue };

        /// <summary>
        /// Builds an operand group named ref plus refN that is either a balanced-brace reference
        /// (balancing group b plus refN) or a quoted literal without inner quotes.
        /// </summary>
        public static string StrOrRefRgx(int refN)
        {
            return "(?<ref" + refN + ">" + BalancedBraceRgx("b" + refN) + "|" + "'[^']*')";
        }

        /// <summary>
        /// Matches a {...} reference with balanced inner braces that is not directly preceded by
        /// '$', so "${X}" stays literal. For example, "x{A}y" matches "{A}", and the whole
        /// "{#IsEmpty({P}) ? 'n' : {P}}" is one match.
        /// </summary>
        private static readonly Regex Sm_curlyReference =
            new Regex("(?<!\\$)(?<refWithBraces>" + BalancedBraceRgx("r") + ")", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

        /// <summary>
        /// The balancing group pushes on each '{' and pops on each '}'. The conditional fails the
        /// match while any '{' is still open, so the final brace must close the opening one.
        /// </summary>
        public static string BalancedBraceRgx(string refN)
        {
            return @"\{" + "(?:[^\\{\\}]" + "|(?<" + refN + @">\{)|(?<-" + refN + @">\}))+?" + @"(?(" + refN + @")(?!))" + @"\}";
        }

        public static bool IsHttps(string s)
        {
            return s.StartsWith("https", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsEmpty(string s)
        {
            // True for null, empty or whitespace-only text.
            return string.IsNullOrWhiteSpace(s);
        }

        public static bool IsTrue(string s)
        {
            // True for values starting with 1, t or y in any case, e.g. "1", "True", "yes"; "0",
            // "false" and "" are false.
            return s.StartsWith("1") || s.StartsWith("t", StringComparison.OrdinalIgnoreCase) || s.StartsWith("y", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsBraced(string s)
        {
            // True when the value is wrapped in braces, which is how an operand looks when its
            // reference could not be resolved, e.g. IsBraced({OPT}) ? 'none' : {OPT}.
            return s.StartsWith("{", StringComparison.Ordinal) && s.EndsWith("}", StringComparison.Ordinal);
        }

        public void AppendKVReplacer(ConfigReplacementDelegate a_replacer)
        {
            // Wraps a plain delegate as an external source; a null delegate is ignored by the
            // sets.
            AppendKVReplacer(a_replacer == null ? null : new ReplacementSource(a_replacer, a_isExternalSource: true));
        }

        public void AppendKVReplacer(ReplacementSource a_replacer)
        {
            // The same source object goes into both sets, so it answers lookups for initial and
            // current values alike.
            InitialSources.AppendKVReplacer(a_replacer);
            CurrentSources.AppendKVReplacer(a_replacer);
        }

        /// <summary>
        /// Writes the merged XML over the configuration file, or only to a_streamWriter when one is
        /// passed. Nothing happens before Replace or after CleanupXmlDoc.
        /// </summary>
        public void Save(TextWriter a_streamWriter = null)
        {
            var replacementState = InitialSources;

            if (replacementState.ReplacedConfig == null) return;
            //To check the saved file content / debug
            if (a_streamWriter != null)
            {
                replacementState.ReplacedConfig.Save(a_streamWriter, SaveOptions.DisableFormatting);
                return;
            }

            // Compares against the existing file, inlined and stripped of top-level comments like
            // the merged document. A run that produces identical XML leaves the file untouched.
            if (File.Exists(m_orgConfigFilePath))
            {
                var orgDoc = XDocument.Load(m_orgConfigFilePath, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
                InlineSections(orgDoc.Root, m_orgConfigDir);
                RemoveTopLevelComments(orgDoc);

                // Stripping the merged document's top-level comments also keeps repeated Saves
                // from stacking CommentRoot notes.
                RemoveTopLevelComments(replacementState.ReplacedConfig);
                if (orgDoc.Root.AreEqual(replacementState.ReplacedConfig.Root) == null)
                {
                    m_logger.Log(LogEventArgs.SeverityEn.WARNING, "No changes in configuration template/keys => leaving original config untouched.");
                    return;
                }
            }

            // Load fell back to the config file itself because no .template existed. Before the
            // first overwrite, the file is copied to .template, so later Loads read the unmerged
            // template.
            if (m_orgTemplateConfigPath == m_orgConfigFilePath)
            {
                m_orgTemplateConfigPath = m_orgConfigFilePath + ".template";
                m_logger.Log(LogEventArgs.SeverityEn.WARNING, "Saving the original config file as a template for future merging operations: " + m_orgTemplateConfigPath);
                File.Copy(m_orgConfigFilePath, m_orgTemplateConfigPath);
                var rawDoc = XDocument.Load(m_orgTemplateConfigPath, LoadOptions.PreserveWhitespace);
                RemoveTopLevelComments(rawDoc);
                RemoveTopLevelComments(replacementState.ReplacedConfig);
                CommentRoot(rawDoc, "This is a config template file. It is being translated into real app.config upon application start.");
            }

            CommentRoot(replacementState.ReplacedConfig, "This configuration was merged automatically from app.config.ini and the ENVIRONMENT_CENTRAL database\r\n.. so please don`t edit it manually, as all changes will be overwritten on next launch.");
            
            // DisableFormatting writes the whitespace preserved at load instead of re-indenting.
            replacementState.ReplacedConfig.Save(m_orgConfigFilePath, SaveOptions.DisableFormatting);
            m_logger.Log(LogEventArgs.SeverityEn.WARNING, "Swapping merged config: " + m_orgConfigFilePath);

            // The running process still holds the sections it parsed earlier; the reset makes
            // ConfigurationManager read the new file on next access.
            ResetConfigurationManager();
        }
        
        private static void CommentRoot(XDocument a_doc, string a_text)
        {
            // Puts a line break, the comment and another line break as document-level nodes before
            // the root element.
            a_doc.Root.AddBeforeSelf(
                new XText("\r\n"),
                new XComment("ConfigReplacer: \r\n\r\n" + a_text + "\r\n\r\n"),
                new XText("\r\n")
                );
        }

        private static void RemoveTopLevelComments(XDocument a_doc)
        {
            // Only comments directly under the document, outside the root element, are removed.
            foreach (var configComment in a_doc.Nodes().OfType<XComment>())
            {
                configComment.Remove();
            }
        }

        /// <summary>
        /// Lookups for values as they are now, over the current .ini and database caches that
        /// RecheckConfig re-reads.
        /// </summary>
        public readonly ReplacementSourceSet CurrentSources;
        /// <summary>
        /// Lookups for values as read at start; Replace, Save and the missing-replacement checks
        /// use this set.
        /// </summary>
        public readonly ReplacementSourceSet InitialSources;
        private IConfigKvProviderWithSensitive m_initialKeysProvider;
        private IConfigKvProviderWithSensitive m_currentKeysProvider;

        /// <summary>
        ///   Replace refrences to a_element.{value|attribute} with actual values in-place.  Recursively process children elements.
        /// </summary>
        internal bool ReplaceConfigValuesByXml(ReplacementSourceSet a_rs, XElement a_element,
            bool a_setEmptyIfNullConditionalNotReplaced = false)
        {
            // Returns whether any attribute or text node in this element or below was changed; a
            // null element, such as an absent appSettings section, returns false.
            if (a_element == null) return false;
            var changed = false;
            // Every attribute is mapped, and a miss is reported at the attribute's own position.
            foreach (var xAttribute in a_element.Attributes())
            {
                var mappedAttrib = GetMapped(a_rs, xAttribute, xAttribute.Value, false, null, a_setEmptyIfNullConditionalNotReplaced);
                if (mappedAttrib != xAttribute.Value)
                {
                    xAttribute.Value = mappedAttrib;
                    changed = true;
                }
            }

            // Text and CDATA children are mapped too, so values written as element content are
            // replaced.
            foreach (var textValue in a_element.Nodes().OfType<XText>()) //mixed content elements are not our use case, but.. 
            {
                var mappedAttrib = GetMapped(a_rs, a_element, textValue.Value, false, null, a_setEmptyIfNullConditionalNotReplaced);
                if (mappedAttrib != textValue.Value)
                {
                    textValue.Value = mappedAttrib;
                    changed = true;
                }
            }

            // A VCONFIG instruction overwrites the named attribute only if the element has one and
            // the mapping changed the text; it does not count toward the return value.
            foreach (var kv in ParseProcessingInstructionComments(a_element))
            {
                var mappedValue = GetMapped(a_rs, a_element, kv.Value, true, null, a_setEmptyIfNullConditionalNotReplaced);
                if (mappedValue != kv.Value)
                {
                    var targetAttribute = a_element.Attribute(kv.Key);
                    if(targetAttribute != null)
                        targetAttribute.Value = mappedValue;
                }
            }


            // Descends into every child element, depth first.
            foreach (var element in a_element.Elements())
                changed |= ReplaceConfigValuesByXml(a_rs, element);
            return changed;
        }

        public ReplacementInfo GetKeysValue(string a_key)
        {
            // Resolves a bare key, without braces, through CurrentSources with the current
            // NodeName. Nothing is recorded, and null is returned when no source knows the key.
            return CurrentSources.Replace(a_key, NodeName);
        }

        #region .:private:.
        [NotNull]
        private readonly SecurityDecryptor m_securityDecryptor;
        private string m_orgConfigFilePath;
        private string m_orgConfigDir;
        private string m_orgTemplateConfigPath;
        private string m_iniFile;

        #region .:decryptors:.

        /// <summary>
        /// Without a security key, the input comes back unchanged.
        /// </summary>
        public string Decrypt(string a_str)
        {
            return m_securityDecryptor.Decrypt(a_str);
        }

        public string Encrypt(string a_str)
        {
            return m_securityDecryptor.Encrypt(a_str);
        }

        #endregion

        [NotNull]
        private readonly IniFileCache m_iniCacheCurr;
        [NotNull]
        private readonly IniFileCache m_iniCacheInitial;
        [NotNull]
        private readonly DbKeysCache m_dbCacheCurr;
        [NotNull]
        private readonly DbKeysCache m_dbCacheInitial;
        /// <summary>
        /// Null until EnvReplacerOrder is first read or assigned.
        /// </summary>
        private EnvReplacerOrderEnum? _EnvReplacerOrder;
        private const EnvReplacerOrderEnum _EnvReplacerOrderDefault = EnvReplacerOrderEnum.None;

        /// <summary>
        /// Maps any text against the current values, reporting positions relative to the template
        /// root; unresolved {KEY?} references are left in place.
        /// </summary>
        public string GetMapped(string a_textToMap)
        {
            return GetMapped(CurrentSources, OrgInlinedConfig?.Root, a_textToMap, false, null, false);
        }

        /// <summary>
        /// Core of the replacement. Each {reference} in the text is resolved through a_rs, or as a
        /// ternary or static member when it starts with '#'. The value is then mapped recursively
        /// and spliced in place of the reference. a_byXmlPi marks text from VCONFIG comments, and
        /// a_recursionDetector holds the chain of keys being expanded.
        /// </summary>
        private string GetMapped(ReplacementSourceSet a_rs, XObject a_where, string a_textToMap, bool a_byXmlPi, List<string> a_recursionDetector = null, bool a_setEmptyIfNullConditionalNotReplaced = false)
        {
            if (a_textToMap == null) return null;

            var securitySensitive = false;

            Match curlyRefMatch;
            // After each reference, the search resumes one character past its start, so spliced
            // text is scanned again and an unresolved reference is stepped over. Example:
            // "{A}-{B}" with A=x and B=y first becomes "x-{B}"; the search continues at index 1,
            // finds {B} and gives "x-y".
            for (int i = 0; i < a_textToMap.Length && (curlyRefMatch = Sm_curlyReference.Match(a_textToMap, i)).Success; i = curlyRefMatch.Index + 1)
            {
                // Each reference gets its own copy of the chain, so siblings such as {A}{A} are
                // not mistaken for a loop.
                var recursionDetector = a_recursionDetector == null ? new List<string>() : new List<string>(a_recursionDetector);
                var reference = curlyRefMatch.Groups["refWithBraces"].Value;
                reference = reference.Substring(1, reference.Length - 2);

                // {KEY?} is null-conditional. A miss is not an error, and with
                // a_setEmptyIfNullConditionalNotReplaced the reference is removed instead of left
                // in place.
                var nullConditional = reference.EndsWith("?");
                if (nullConditional)
                    reference = reference.TrimEnd('?');

                ReplacementInfo referenced;
                // After '#' comes either a ternary such as IsEmpty({P}) ? 'none' : {P}, or a
                // static member chain such as System.Environment.MachineName.
                if (reference.StartsWith("#", StringComparison.Ordinal))
                {
                    reference = reference.Substring(1);
                    var trenaryMatch = Sm_trenaryRgx.Match(reference);
                    if (trenaryMatch.Success)
                    {
                        var funcName = trenaryMatch.Groups["func"].Value;

                        // Function names compare case-sensitively, although the pattern itself
                        // ignores case.
                        var trenaryFunc = Sm_trenaryFunctions.FirstOrDefault(f => f.Method.Name == funcName);
                        if (trenaryFunc == null)
                        {
                            Trace.WriteLine("QUAVAZO.ConfigReplacer: Cannot find trenary operator function: " + funcName + " while resolving " + a_where?.GetPath());
                            a_rs.TryAddMissing(a_where, a_byXmlPi, reference, "Cannot find trenary operator function: " + funcName, nullConditional);
                            continue;
                        }
                        // Operands are mapped without the caller's recursion chain or
                        // null-conditional flag; quoted literals only lose their quotes.
                        var p1 = MapRefOrStr(a_rs, a_where, trenaryMatch.Groups["ref1"].Value, a_byXmlPi);
                        var p2 = MapRefOrStr(a_rs, a_where, trenaryMatch.Groups["ref2"].Value, a_byXmlPi);
                        var p3 = MapRefOrStr(a_rs, a_where, trenaryMatch.Groups["ref3"].Value, a_byXmlPi);

                        // Example: IsEmpty({PROXY}) ? 'direct' : {PROXY} gives direct if PROXY
                        // resolves to "". If no source knows PROXY, the operand stays the text
                        // {PROXY}, IsEmpty is false, and the result is {PROXY} again.
                        var resultStr = trenaryFunc(p1) ? p2 : p3;

                        // The result is wrapped as a resolved entry, so it is recorded and mapped
                        // further like any other value.
                        referenced = new ReplacementInfo(reference, NodeName, new KvInfo(reference, null, "Trenary operator call", resultStr), a_where);
                    }
                    else
                    {
                        referenced = ReplaceStaticMemberCall(reference, a_where);
                    }
                }
                else
                {
                    // Plain references go through the sources in order, and the first non-null
                    // answer wins.
                    referenced = a_rs.Replace(reference, NodeName);
                }

                // A miss is recorded once recording is on. Without null-conditional emptying, the
                // reference text stays in place; with it, an entry without value is used so the
                // reference is cut out.
                if (referenced == null)
                {
                    a_rs.TryAddMissing(a_where, a_byXmlPi, reference, "Cannot resolve key reference", nullConditional);
                    if (!nullConditional || !a_setEmptyIfNullConditionalNotReplaced)
                        continue;
                    referenced = new ReplacementInfo(reference, null, null, null);
                }

                referenced.ByProcessingInstruction = a_byXmlPi;
                // Loop check. Example: A="{B}" and B="{A}": mapping {A} pushes A, and its value
                // maps {B} with chain [A]. That pushes B and maps {A} with chain [A, B], where A
                // is found, and ApplicationException reports {A} --> {B}.
                if (recursionDetector.Contains(reference, StringComparer.OrdinalIgnoreCase))
                    throw new ApplicationException($"ConfigReplacer: resolving key '{"{" + string.Join("} --> {", recursionDetector) + "}"}' leads to an infinite loop. Configuration node: {a_where.GetPath()}");
                recursionDetector.Add(reference);
                referenced.Where = WhereIsXobject(a_where);
                // Sensitivity accumulates over the text: once a reference is sensitive, it and
                // every later reference in the same text are marked, so their values are masked in
                // logs.
                securitySensitive |= referenced.KV != null && referenced.KV.IsSecuritySensitive;
                referenced.ContainsSensitiveData = securitySensitive;
                // Decrypts an encrypted source value in place; for .ini and database hits this
                // changes the KvInfo their cache holds.
                m_securityDecryptor.DecryptValue(referenced.KV);
                // Recorded before its value is expanded, so nested references are recorded after
                // it.
                a_rs.AddReplacement(referenced);

                // A non-empty value is mapped first, with the chain extended by this key, and then
                // spliced in; an empty or null value simply removes the reference.
                if (!string.IsNullOrEmpty(referenced.Value))
                {
                    var mappedInnerValue = GetMapped(a_rs, a_where, referenced.Value, a_byXmlPi, recursionDetector, a_setEmptyIfNullConditionalNotReplaced);

                    a_textToMap = a_textToMap.Substring(0, curlyRefMatch.Index) + mappedInnerValue +
                                  a_textToMap.Substring(curlyRefMatch.Index + curlyRefMatch.Length);
                }
                else
                {
                    a_textToMap = a_textToMap.Substring(0, curlyRefMatch.Index) +
                                  a_textToMap.Substring(curlyRefMatch.Index + curlyRefMatch.Length);
                }
            }

            // The finished text is decrypted too if, as a whole, it is encrypted text and a key is
            // set.
            return m_securityDecryptor.DecryptValue(a_textToMap);
        }

        /// <summary>
        /// Formats a position as "line N, " followed by the XML path when the node carries line
        /// info, or the path alone otherwise; null when there is no node.
        /// </summary>
        private static string WhereIsXobject(XObject a_where)
        {
            if (a_where == null)
                return null;
            var lineInfo = (IXmlLineInfo)a_where;
            return (lineInfo.HasLineInfo() ? "line " + lineInfo.LineNumber + ", " : "") + a_where.GetPath();
        }

        /// <summary>
        /// A cache hit is labelled SRC_NAME_STATIC_CACHE and a fresh evaluation SRC_NAME_STATIC.
        /// Text without a dot is no member reference and returns null, which the caller treats as a
        /// miss.
        /// </summary>
        private static ReplacementInfo ReplaceStaticMemberCall(string a_reference, XObject a_where)
        {
            var path = a_where.GetPath();

            string replacement;
            if (m_staticReplacements.TryGetValue(a_reference, out replacement))
                return new ReplacementInfo(a_reference, null, new KvInfo(a_reference, null, SRC_NAME_STATIC_CACHE, replacement), a_where);

            if (ResolveHashRef(a_reference, path, ref replacement))
                return null;

            // Only successful evaluations are cached; a failing one throws from ResolveHashRef
            // before this line.
            m_staticReplacements[a_reference] = replacement;
            return new ReplacementInfo(a_reference, null, new KvInfo(a_reference, null, SRC_NAME_STATIC, replacement), a_where);
        }

        /// <summary>
        /// Operands starting with a quote are literals, e.g. 'none' gives none; anything else is
        /// mapped as text.
        /// </summary>
        private string MapRefOrStr(ReplacementSourceSet a_rs, XObject a_where, string a_value, bool a_pi)
        {
            if (a_value.StartsWith("'"))
            {
                return a_value.Substring(1, a_value.Length - 2);
            }
            return GetMapped(a_rs, a_where, a_value, a_pi);
        }

        /// <summary>
        ///   Resolves a reference of the form "Namespace.Type.Member[.Member...][, Assembly]" to the value of the static member chain.
        /// </summary>
        /// <returns> true if the reference is not a member reference at all</returns>
        private static bool ResolveHashRef(string a_reference, string path, ref string replacement)
        {
            var memberPath = a_reference;
            // A comma splits off an assembly name, e.g. "My.Ns.Settings.Current, MyLib" gives
            // assembly MyLib and path My.Ns.Settings.Current.
            var commaIdx = memberPath.IndexOf(",", StringComparison.OrdinalIgnoreCase);
            string assemblyName = null;
            if (commaIdx >= 0)
            {
                assemblyName = memberPath.Substring(commaIdx + 1).Trim();
                memberPath = memberPath.Substring(0, commaIdx).Trim();
            }

            var dotIdx = memberPath.LastIndexOf('.');
            // No dot means no Type.Member form; true tells the caller this is not a member
            // reference.
            if (dotIdx < 0)
                return true;

            // Candidate type names are the path cut at each dot from the right. Example:
            // System.DateTime.Now.Year gives System.DateTime.Now, then System.DateTime, then
            // System. The first that resolves wins, here System.DateTime, which leaves the members
            // Now and Year.
            var typeNameCandidates = new List<string> { memberPath.Substring(0, dotIdx).Trim() };
            while (0 < (dotIdx = typeNameCandidates.Last().LastIndexOf(".", StringComparison.OrdinalIgnoreCase)))
                typeNameCandidates.Add(memberPath.Substring(0, dotIdx).Trim());

            string typeName = null;
            Type type = null;
            foreach (var candidate in typeNameCandidates)
            {
                typeName = candidate;
                if (assemblyName == null)
                {
                    // Without an assembly name, Type.GetType searches the calling assembly and
                    // mscorlib, then every loaded non-dynamic assembly is asked.
                    type = Type.GetType(typeName) ??
                           AppDomain.CurrentDomain.GetAssemblies()
                               .Where(a => !a.IsDynamic)
                               .Select(a => a.GetType(typeName))
                               .FirstOrDefault(t => t != null);
                }
                else
                {
                    // With an assembly name, Type.GetType resolves the assembly-qualified name and
                    // may load that assembly.
                    type = Type.GetType(typeName + ", " + assemblyName);
                }
                if (type != null)
                    break;
            }

            if (type == null)
                throw new InvalidOperationException("Cannot find public type referenced by a dynamic configuration key at " + path + ": {" + a_reference + "}. Maybe you need to give a full, assembly-qualified type name.");

            // The first member is static on the found type, and each later one is an instance
            // member of the previous value. A trailing "()" is trimmed, and a parameterless method
            // of that name is called.
            var memberNames = memberPath.Substring(typeName.Length + 1).Split('.');
            object value = null;
            for (int n = 0; n < memberNames.Length; n++)
            {
                if (n > 0)
                {
                    // A null intermediate value stops the chain; Convert.ToString then yields an
                    // empty string.
                    if (value == null)
                        break;
                    type = value.GetType();
                }

                var memberName = memberNames[n];
                var members = type.GetMember(memberName.TrimEnd('(', ')'), BindingFlags.Public | (n == 0 ? BindingFlags.Static : BindingFlags.Instance));
                if (members.Length == 0)
                    throw new InvalidOperationException("Cannot find any static member referenced by a dynamic configuration key at " + path + ": {" + a_reference + "}");

                // Only public members are found. A property's getter runs, and for a method the
                // first overload without parameters is invoked.
                var property = members[0] as PropertyInfo;
                var method = members.OfType<MethodInfo>().FirstOrDefault(m => m.GetParameters().Length == 0);
                try
                {
                    if (property != null)
                        value = property.GetGetMethod().Invoke(value, null);
                    if (method != null)
                        value = method.Invoke(value, null);
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Error calling member " + memberName + " used in dynamic configuration key at " + path + ": {" + a_reference + "}. " + e.Message, e);
                }
            }

            // Convert.ToString formats with the current culture, which matters for values such as
            // DateTime.
            replacement = Convert.ToString(value);
            return false;
        }

        /// <summary>
        ///   Replaces sections with configSource (or appSettings with file) attributes by the content of the referenced files.
        /// </summary>
        private static void InlineSections(XElement a_inRoot, string a_orgConfigDir)
        {
            if (a_inRoot == null)
                return;

            XElement externalElement;
            // For top-level sections, a configSource attribute replaces the whole element by the
            // root of the referenced file, resolved against the config's directory. An appSettings
            // element with file= keeps its own keys and takes the file's keys on top.
            foreach (var section in a_inRoot.Elements().ToList())
            {
                if ((externalElement = LoadExternalElement(section, a_orgConfigDir)) != null)
                {
                    if (section.Attribute("configSource") != null)
                    {
                        section.ReplaceWith(externalElement);
                    }
                    else
                    {
                        // Drops file= and every other attribute of <appSettings>, so the merged
                        // output no longer refers to the external file.
                        section.RemoveAttributes();
                        OverrideAppSettingsKeys(section, externalElement);
                    }
                }
                else
                {
                    // Otherwise children one level down, e.g. a client element under
                    // system.serviceModel with configSource, are inlined as well; deeper levels
                    // are not.
                    foreach (var childSection in section.Elements().ToList())
                    {
                        if ((externalElement = LoadExternalElement(childSection, a_orgConfigDir)) != null)
                            childSection.ReplaceWith(externalElement);
                    }
                }
            }
        }

        /// <summary>
        /// Children without a key attribute are ignored. A key present in the main element (same
        /// element name, ordinal key match) is replaced by the file's element. Example: main A=1,
        /// B=2 and file B=5, C=3 give A=1, B=5, C=3, with C appended after a line break and tab.
        /// </summary>
        private static void OverrideAppSettingsKeys(XElement a_target, XElement a_externalElement)
        {
            foreach (var externalOverride in a_externalElement.Elements())
            {
                var key = externalOverride.Attribute("key");
                if (key == null)
                    continue;

                var existing = a_target.Elements().FirstOrDefault(t => t.Name == externalOverride.Name && t.Attribute("key") != null && t.Attribute("key").Value == key.Value);
                if (existing == null)
                    a_target.Add(new XElement(externalOverride), new XText("\r\n\t"));
                else
                    existing.ReplaceWith(externalOverride);
            }
        }

        private static XElement LoadExternalElement(XElement a_configSectionElement, string a_orgConfigDir)
        {
            var sourceAttribute = a_configSectionElement.Attribute("configSource");
            // For appSettings, the file attribute is preferred over configSource when both are
            // present.
            if (a_configSectionElement.Name.LocalName == "appSettings")
                sourceAttribute = a_configSectionElement.Attribute("file") ?? sourceAttribute;
            if (sourceAttribute == null)
                return null;
            // Path.Combine keeps an absolute path from the attribute as it is; a missing file
            // makes XDocument.Load throw.
            return XDocument.Load(Path.Combine(a_orgConfigDir, sourceAttribute.Value), LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo).Root;
        }

        /// <summary>
        ///   Forces the ConfigurationManager to re-read the configuration file on next access.
        /// </summary>
        public static void ResetConfigurationManager()
        {
            // Mono has none of the fields below: it keeps the parsed file in its configuration
            // system's "cfg" field, which is cleared instead.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            // Where the config system has a cfg field, clearing it makes the next access parse the
            // file again.
            var cachedConfigFI = configSystem?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cachedConfigFI != null)
            {
                cachedConfigFI.SetValue(configSystem, null);
                return;
            }
            // Otherwise the init state is set back to 0, and the config system and the cached
            // client config paths are dropped, so the next ConfigurationManager access rebuilds
            // them from the file.
            typeof(ConfigurationManager).GetField("s_initState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ConfigurationManager).Assembly.GetTypes()
                .Where(x => x.FullName == "System.Configuration.ClientConfigPaths")
                .First()
                .GetField("s_current", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, null);
        }

        /// <summary>
        /// Sum of both current caches' content hashes; RecheckConfig compares it before and after
        /// re-reading.
        /// </summary>
        private int CurrentCacheContentHash { get { return m_dbCacheCurr.ContentHash + m_iniCacheCurr.ContentHash; } }


        /// <summary>
        /// Entries created from VCONFIG comments that no source answered.
        /// </summary>
        private IEnumerable<ReplacementInfo> MissingXmlProcInstReplacements
        {
            get
            {
                return Replacements.Where(r => r.ByProcessingInstruction && !r.IsResolved);
            }
        }

        /// <summary>
        /// Forwards subscriptions to the bootstrapping logger, so subscribers receive the log
        /// entries of this replacer and its caches.
        /// </summary>
        public event EventHandler<LogEventArgs> Log
        {
            add { m_logger.OnLog += value; }
            remove { m_logger.OnLog -= value; }
        }

        /// <summary>
        /// Unlike ThrowForMissingConfigurationReplacements, this covers VCONFIG-driven misses only,
        /// and it ignores AllowedMissingKeys and null-conditionals.
        /// </summary>
        public void ThrowIfXmlProcInstrReplacementsMiss()
        {
            if (MissingXmlProcInstReplacements.Any())
                throw new InvalidOperationException("One or more XmlProcessingInstructions-driven configuration replacements are missing: "  +
                    string.Join("\r\n", MissingXmlProcInstReplacements.Select(r=>r.ToString()).ToArray()));
        }

        /// <summary>
        /// Value used to replace {...} references in the configuration file
        /// </summary>
        [Serializable]
        public class ReplacementInfo
        {
            /// <summary>
            /// The text between the braces without trailing '?' and without a leading '#'.
            /// </summary>
            public string Key;
            /// <summary>
            /// For database hits, the node name the value was stored under, or the text a node
            /// pattern matched; null for plain keys.
            /// </summary>
            public readonly string NodeName;
            public readonly KvInfo KV;
            /// <summary>
            /// Position text for messages only; it is not serialized.
            /// </summary>
            [NonSerialized] public string Where;
            public bool IsError;
            public string Message;
            public string Value
            {
                get { return KV == null ? null : KV.Value; }
            }
            public bool ByProcessingInstruction;
            public bool IsFromExternalSource;
            public bool ContainsSensitiveData;

            public string SrcName
            {
                get { return KV == null ? null : KV.SrcName; }
            }

            /// <summary>
            /// A miss carries no KvInfo, so SrcName is null and IsResolved false.
            /// </summary>
            public bool IsResolved
            {
                get { return SrcName != null; }
            }

            public ReplacementInfo(string a_key, string a_nodeName, KvInfo a_kvInfo, XObject a_where = null)
            {
                Key = a_key;
                NodeName = a_nodeName;
                KV = a_kvInfo;
                Where = WhereIsXobject(a_where);
            }

            public override string ToString()
            {
                return ToString(true);
            }

            /// <summary>
            /// Example: "&lt;app&gt;.config.ini: DB_HOST -&gt; "srv1" @" followed by Where. With
            /// a_bFullValue false, "abcdefgh" shows as "abcd... 8 chars total". Sensitive values
            /// show as "?", and a miss reads "MISSING: KEY -&gt; ?".
            /// </summary>
            public string ToString(bool a_bFullValue)
            {
                return (SrcName ?? "MISSING") + ": " + Key + " -> " +
                    (IsResolved
                        ? "\"" + (ContainsSensitiveData ? "?" : (a_bFullValue || Value == null || Value.Length <= 4 ? Value : Value.Substring(0, 4) + "... " + Value.Length + " chars total")) + "\""
                        : "?") + (Where == null ? null : " @" + Where);
            }
        }

        /// <summary>
        ///   A key-value replacer together with a flag describing its origin.
        /// </summary>
        public class ReplacementSource
        {
            public readonly ConfigReplacementDelegate Replacer;
            
            /// <summary>
            ///   The key/value pair was read from a source not clearly tied to a particular application, for instance a database can be shared across multiple apps, environment variables as well
            /// </summary>
            public readonly bool IsExternalSource;

            public ReplacementSource(ConfigReplacementDelegate a_replacer, bool a_isExternalSource)
            {
                Replacer = a_replacer;
                IsExternalSource = a_isExternalSource;
            }
        }

        /// <summary>
        ///   Stores loaded XML content with replacement KV sources with the same semantics, that are checked in the order of addition.
        /// </summary>
        public class ReplacementSourceSet
        {
            private readonly ConfigReplacer _parent;
            /// <summary>
            /// The replaced copy for this set; while it is null, the document lookups answer from
            /// _cachedKv.
            /// </summary>
            internal XDocument ReplacedConfig;
            /// <summary>
            /// Off during LoadAndReplaceXml and switched on by Replace for the initial set;
            /// TryAddMissing records nothing while it is false.
            /// </summary>
            public bool m_recordMissingReplacements;
            /// <summary>
            /// Consulted in insertion order: document appSettings, document connectionStrings, then
            /// whatever Load, Replace and callers append.
            /// </summary>
            readonly List<ReplacementSource> m_replacementSources = new List<ReplacementSource>();
            [NotNull] internal readonly List<ReplacementInfo> m_replacements = new List<ReplacementInfo>();
            /// <summary>
            /// Snapshot of replaced appSettings values by key and connectionStrings values by name,
            /// with ordinal keys. A name used in both sections keeps the connectionStrings entry,
            /// since that section is cached second.
            /// </summary>
            private readonly Dictionary<string, ReplacementInfo> _cachedKv = new Dictionary<string, ReplacementInfo>(StringComparer.Ordinal);

            public ReplacementSourceSet(ConfigReplacer a_parent)
            {
                _parent = a_parent;
                // The document's own sections come first, so a key defined in appSettings
                // overrides the .ini file, the database and environment variables.
                AppendKVReplacer(
                    new ReplacementSource(
                        delegate (string k, string n) { return FindInAddKVSection(null, k, "appSettings", "key", "value"); },
                        false));
                AppendKVReplacer(new ReplacementSource(
                    delegate (string k, string n) { return FindInAddKVSection(null, k, "connectionStrings", "name", "connectionString"); },
                    false));
            }

            public void AppendKVReplacer(ReplacementSource a_replacer)
            {
                if (a_replacer != null)
                    m_replacementSources.Add(a_replacer);
            }

            /// <summary>
            /// Tries each source in order and returns the first non-null result, after marking its
            /// external origin and sensitivity; null when no source knows the key.
            /// </summary>
            public ReplacementInfo Replace(string a_key, string a_nodeName)
            {
                ReplacementInfo result = null;
                foreach (var replacementSource in m_replacementSources)
                {
                    result = replacementSource.Replacer(a_key, a_nodeName);
                    if (result != null)
                    {
                        result.IsFromExternalSource |= replacementSource.IsExternalSource;
                        result.ContainsSensitiveData |= result.ContainsSensitiveData || (result.KV != null && result.KV.IsSecuritySensitive);
                        break;
                    }
                }
                return result;
            }

            internal void AddReplacement(ReplacementInfo a_referenced)
            {
                // Replaces an earlier entry with the same key and node name, so the list holds the
                // latest resolution.
                m_replacements.RemoveAll(r => r.Key == a_referenced.Key && r.NodeName == a_referenced.NodeName);
                m_replacements.Add(a_referenced);
            }

            internal void TryAddMissing(XObject a_where, bool a_byXmlPi, string reference, string a_msg, bool a_isNullConditional)
            {
                if (!m_recordMissingReplacements)
                    return;

                // Misses carry no KvInfo and use the configured NodeName.
                var missing = new ReplacementInfo(reference, _parent.NodeName, null, a_where)
                {
                    ByProcessingInstruction = a_byXmlPi
                };
                // An error unless the key matches AllowedMissingKeys or the reference was written
                // as {KEY?}.
                missing.IsError = !AllowedMissingKeys.Any(r => r.IsMatch(missing.Key)) && !a_isNullConditional;
                missing.Message = a_msg;
                m_replacements.Add(missing);
            }

            internal void CacheAllKvSection(XElement a_root, string a_elementName, string a_keyAttr, string a_valueAttr)
            {
                // Only <add> children are cached; for a repeated key the last <add> wins.
                var section = a_root.Element(a_elementName);
                if (section != null)
                {
                    foreach (var addElement in section.Elements("add"))
                    {
                        var key = addElement.Attribute(a_keyAttr)?.Value;
                        if (key != null)
                            _cachedKv[key] = CreateReplacementInfo(addElement, key, a_elementName, a_valueAttr);
                    }
                }
            }

            internal void LoadCacheFrom(ReplacementSourceSet a_src)
            {
                // Replaces the whole cache with the source set's entries; the ReplacementInfo
                // objects are shared, not copied.
                _cachedKv.Clear();
                foreach (var kv in a_src._cachedKv)
                    _cachedKv[kv.Key] = kv.Value;
            }

            internal ReplacementInfo FindInAddKVSection(XElement a_root, string a_key, string a_elementName, string a_keyAttr, string a_valueAttr)
            {
                // With a document, either given or this set's replaced copy, the section is
                // searched live; otherwise the cache snapshot answers.
                var documentElement = a_root ?? ReplacedConfig?.Root;
                if (documentElement == null)
                {
                    ReplacementInfo cachedInfo;
                    if (!_cachedKv.TryGetValue(a_key, out cachedInfo))
                        return null;
                    return cachedInfo;
                }

                var section = documentElement.Element(a_elementName);
                
                if (section == null) return null;

                // Key match is ordinal and case-sensitive. Here the first matching <add> wins,
                // while in the cache it is the last.
                var addElement = section
                    .Elements("add")
                    .FirstOrDefault(e => e.Attribute(a_keyAttr) != null && string.Equals(e.Attribute(a_keyAttr).Value , a_key, StringComparison.Ordinal));
                if (addElement != null)
                    return CreateReplacementInfo(addElement, a_key, a_elementName, a_valueAttr);
                return null;
            }

            private static ReplacementInfo CreateReplacementInfo(XElement addElement, string a_key,
                string a_elementName, string a_valueAttr)
            {
                // The fifth KvInfo argument is the sensitivity flag, true for connectionStrings,
                // so connection strings are masked in logs.
                return new ReplacementInfo(a_key, null,
                    new KvInfo(a_key, null, a_elementName, addElement.Attribute(a_valueAttr).Value, a_elementName == "connectionStrings"),
                    addElement);
            }

            /// <summary>
            /// Returns a fresh replaced copy with appSettings and connectionStrings mapped, leaving
            /// the argument document unchanged; with null it reloads and inlines the template file.
            /// </summary>
            public XDocument LoadAndReplaceXml([CanBeNull] XDocument a_inlinedCfgOrNull)
            {
                var replacedConfig = a_inlinedCfgOrNull == null ? LoadAndInlineXmlConfig(_parent.m_orgTemplateConfigPath) : new XDocument(a_inlinedCfgOrNull);
                // Misses in this partial pass are not recorded.
                m_recordMissingReplacements = false;
                _parent.ReplaceConfigValuesByXml(this, replacedConfig.Root.Element("appSettings"));
                // NodeName is taken from VSFE.NODE_NAME only when not already set. This happens
                // after appSettings were replaced, so the value may itself be a reference, and
                // before connectionStrings are replaced.
                _parent.NodeName = _parent.NodeName ?? FindInAddKVSection(replacedConfig.Root, "VSFE.NODE_NAME", "appSettings", "key", "value")?.Value;
                _parent.ReplaceConfigValuesByXml(this, replacedConfig.Root.Element("connectionStrings"));
                // The cache is rebuilt from this copy, so each rebuild also refreshes what the
                // document lookups answer when no document is attached.
                _cachedKv.Clear();
                CacheAllKvSection(replacedConfig.Root, "appSettings", "key", "value");
                CacheAllKvSection(replacedConfig.Root, "connectionStrings", "name", "connectionString");
                return replacedConfig;
            }
        }

        /// <summary>
        ///   Combines the key-values of an ini file cache and a database cache, the ini file values taking precedence.
        /// </summary>
        internal class KeyProvider : MarshalByRefObject, IConfigKvProviderWithSensitive
        {
            private readonly IniFileCache m_iniCache;
            private readonly DbKeysCache m_dbCache;

            public KeyProvider(IniFileCache a_iniCache, DbKeysCache a_dbCache)
            {
                m_dbCache = a_dbCache;
                m_iniCache = a_iniCache;
            }

            public IEnumerable<string> GetAllKeys()
            {
                return GetAllKeys(false);
            }

            public IEnumerable<string> GetAllKeys(bool a_withSensitive)
            {
                // Union of database and .ini keys without duplicates; sensitive entries are left
                // out unless a_withSensitive is true.
                return m_dbCache.GetAllKeysAndValues().Where(kv=>kv?.Key != null && (a_withSensitive || !kv.IsSecuritySensitive)).Select(kv => kv.Key)
                    .Concat(m_iniCache.GetAllKeysAndValues().Where(kv => kv?.Key != null && (a_withSensitive || !kv.IsSecuritySensitive)).Select(kv => kv.Key))
                    .Distinct()
                    .ToList();
            }

            public IEnumerable<KvInfo> GetAllKeysAndValues()
            {
                return GetAllKeysAndValues(false);
            }

            public IEnumerable<KvInfo> GetAllKeysAndValues(bool a_withSensitive)
            {
                return GetAllKeys(a_withSensitive).Select(GetKV).Where(kv=>kv!=null).ToList();
            }

            public KvInfo GetKV(string a_key)
            {
                // The .ini file wins over the database for the same key.
                return m_iniCache.GetKV(a_key) ?? m_dbCache.GetKV(a_key);
            }

            public int ContentHash => m_dbCache.ContentHash + m_iniCache.ContentHash;
        }

        internal class DbKeysCache : IConfigKVProvider
        {
            private readonly Action<LogEventArgs.SeverityEn, string> m_log;
            /// <summary>
            /// Node name used by GetKV and GetAllKeys, stored trimmed. It is set by Read, and by
            /// AppendDbReplacer for the current cache.
            /// </summary>
            internal string NodeName;

            /// <summary>
            ///   Maps complex key "KEY(NODE_NAME)" => value
            /// </summary>
            [NotNull] internal Dictionary<string, KvInfo> Data = new Dictionary<string, KvInfo>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// For easier searching when NodeName not specified
            /// </summary>
            [NotNull] internal List<Tuple<Regex, KvInfo>> PatternData = new List<Tuple<Regex, KvInfo>>();
            /// <summary>
            /// Finds a node part in parentheses that contains at least one non-word character, e.g.
            /// "DB_HOST(web-.*)" yields web-.*. Such parts are treated as regular expressions;
            /// plain names like "(NODE1)" are not.
            /// </summary>
            static readonly Regex Sm_nonWordGrpName = new Regex(@"\((?<nodeName>[^)]*\W[^)]*)\)",
                RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);

            /// <summary>
            /// The table name is concatenated into the SELECT text, so it may contain only word
            /// characters, dots, square brackets and double quotes. For example, dbo.[CONFIG_KEYS]
            /// passes, while a name with a space or semicolon is rejected.
            /// </summary>
            private static readonly Regex Sm_tableName = new Regex(@"^[\w.\[\]""]+$",
                RegexOptions.Compiled | RegexOptions.CultureInvariant);

            public DbKeysCache(Action<LogEventArgs.SeverityEn, string> a_log)
            {
                m_log = a_log;
            }

            internal ConfigReplacementDelegate GetReplacer()
            {
                // The returned node name is the one the value was found under, null for a plain
                // key.
                return (k,n) =>
                {
                    var kv = FindKV(k,n);
                    return kv==null ? null : new ReplacementInfo(k, kv.Item2, kv.Item1);
                };
            }

            /// <summary>
            /// Lookup order: exact KEY(node), then the best node-name pattern, then plain KEY.
            /// Example: with DB_HOST=a, DB_HOST(web.*)=b and DB_HOST(web01)=c, node web01 gives c,
            /// web02 gives b, and db01 gives a.
            /// </summary>
            private Tuple<KvInfo, string> FindKV(string a_key, string a_nodeName)
            {
                KvInfo complexMatch;
                if (Data.TryGetValue(a_key + "(" + a_nodeName + ")", out complexMatch))
                    return new Tuple<KvInfo, string>(complexMatch, a_nodeName);
                var patternMatch = FindByPattern(a_key, a_nodeName);
                if (patternMatch != null)
                    return new Tuple<KvInfo, string>(patternMatch?.Item2.Item2, patternMatch.Item2.Item1.ToString());
                KvInfo simpleMatch;
                if (Data.TryGetValue(a_key, out simpleMatch))
                    return new Tuple<KvInfo, string>(simpleMatch, null);
                return null;
            }

            /// <returns>
            ///  Best pattern match, degree of success: a_nodeName.Length if exact match.
            /// </returns>
            private Tuple<Match, Tuple<Regex, KvInfo>> FindByPattern(string a_key, string a_nodeName)
            {
                // Patterns apply only with a node name. Candidates are patterns whose KvInfo key
                // equals the key case-insensitively, matched unanchored against the node name. The
                // longest match wins, e.g. for web01 the pattern web.* (length 5) beats w.b
                // (length 3), and ties keep PatternData order.
                if (string.IsNullOrWhiteSpace(a_nodeName)) return null;
                return PatternData
                    .Where(t => string.Equals(a_key, t.Item2.Key, StringComparison.OrdinalIgnoreCase))
                    .Select(t => Tuple.Create(t.Item1.Match(a_nodeName), t))
                    .Where(a => a.Item1.Success)
                    .OrderByDescending(a => a.Item1.Length)
                    .ToList()
                    .FirstOrDefault();

            }
            /// <summary>
            /// Takes over the dictionary itself, not a copy; null becomes an empty dictionary.
            /// </summary>
            internal void ReplaceData(Dictionary<string, KvInfo> a_data)
            {
                Data = a_data ?? new Dictionary<string, KvInfo>(StringComparer.OrdinalIgnoreCase);
                RebuildPatternData();
            }

            private void RebuildPatternData()
            {
                PatternData.Clear();

                // ContentHash is recomputed as the sum of the entries' hashes.
                ContentHash = 0;
                foreach (var keyVal in Data) //build lookup data for nodename-patterns
                {
                    ContentHash += keyVal.Value.ContentHash;
                    var nameMatch = Sm_nonWordGrpName.Match(keyVal.Key);
                    if (nameMatch.Success)
                    {
                        string pattern = nameMatch.Groups["nodeName"].Value;
                        try
                        {
                            // Patterns match case-insensitively. A part that is not a valid
                            // regular expression is traced and ignored, so its entry is found only
                            // by an exact KEY(node) lookup.
                            var regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);
                            PatternData.Add(Tuple.Create(regex, keyVal.Value));
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("QUAVAZO.ConfigReplacer: Cannot build node name pattern, possibly not a regular expression: " + pattern + ex);
                        }
                    }
                }
            }

            internal DbKeysCache Read(ConnectionStringSettings a_configDbConnectionString, string a_tableNameForConfigKeys, string a_nodeName)
            {
                //Central Configuration Database
                try
                {
                    // The node name defaults to an empty string.
                    NodeName = (a_nodeName ?? "").Trim();
                    m_log.Invoke(LogEventArgs.SeverityEn.INFO, "Reading configuration keys-values from database.");
                    var data = new Dictionary<string, KvInfo>(StringComparer.OrdinalIgnoreCase);
                    ContentHash = 0;

                    if (a_tableNameForConfigKeys == null || !Sm_tableName.IsMatch(a_tableNameForConfigKeys))
                        throw new ArgumentException("Invalid table name for configuration keys: " + a_tableNameForConfigKeys);

                    using (var c = a_configDbConnectionString.CreateConnection())
                    {
                        c.Open();

                        using (var cmd = c.CreateCommand("SELECT * FROM " + a_tableNameForConfigKeys))
                        using (var sqlReader = cmd.ExecuteReader())
                        {
                            // Columns CK_KEY, CK_DESCRIPTION, CK_VALUE, CK_SENSITIVE and
                            // CK_NODE_NAME are read by name; a null CK_SENSITIVE counts as not
                            // sensitive.
                            while (sqlReader.Read())
                            {
                                var k = sqlReader["CK_KEY"] as string;
                                var kvInfo = new KvInfo(k, sqlReader["CK_DESCRIPTION"] as string, ConfigReplacer.SRC_NAME_DB, sqlReader["CK_VALUE"] as string, a_secSensitve:(sqlReader["CK_SENSITIVE"] as bool?).GetValueOrDefault());
                                var nodeNames = sqlReader["CK_NODE_NAME"] as string;
                                // Rows with a node name are stored as KEY(node), e.g. DB_HOST with
                                // node web01 becomes DB_HOST(web01). A row whose composite key
                                // repeats overwrites the earlier one.
                                data[nodeNames.IsNullOrWhitespace() ? k : k + "(" + nodeNames.Trim() + ")"] = kvInfo;
                                ContentHash += kvInfo.ContentHash;
                            }
                        }
                    }
                    // Data is swapped only after every row was read, so a failed read leaves the
                    // previous data in place.
                    ReplaceData(data);
                    m_log.Invoke(LogEventArgs.SeverityEn.INFO, Data.Count + " keys read.");
                }
                catch (Exception e)
                {
                    // Any failure, from connecting to reading columns, is wrapped in an
                    // ApplicationException that keeps the original as inner exception.
                    throw new ApplicationException(
                        "ConfigReplacer: Database configured as key-value source is inaccessible, does not contain the CONFIG_KEYS table, or querying it is problematic in some other way: " +
                        e.Message, e);
                }
                return this;
            }


            /// <returns> 
            /// Distinct keys, distinct by unique nodename parts if <see cref="NodeName"/> is present, and only simple keys without a matching node name associated otherwise.
            /// This means that all keys will be unique with the actual <see cref="NodeName"/> applied.
            /// </returns>
            public IEnumerable<string> GetAllKeys()
            {
                // Example: with Data {A, B(n1), C(web.*)}, NodeName n1 gives A and B, web2 gives A
                // and C (through the pattern), and no node name gives only A.
                var keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var keyVal in Data.Keys)
                {
                    var idxParOpen = keyVal.IndexOf('(');
                    if (idxParOpen < 0 || keyVal.Contains("(" + NodeName + ")"))
                        keys.Add(idxParOpen < 0 ? keyVal : keyVal.Substring(0, idxParOpen));
                }
                if (!string.IsNullOrWhiteSpace(NodeName))
                {
                    // add also keys with matching nodeName pattern
                    foreach (var keyAndPattern in PatternData)
                    {
                        if (keyAndPattern.Item1.IsMatch(NodeName))
                            keys.Add(keyAndPattern.Item2.Key);
                    }
                }
                return keys;
            }

            public IEnumerable<KvInfo> GetAllKeysAndValues()
            {
                return GetAllKeys().Select(GetKV).Where(kv => kv != null);
            }

            public KvInfo GetKV(string a_key)
            {
                // Resolves with the cache's own NodeName.
                return FindKV(a_key, NodeName)?.Item1;
            }

            public int ContentHash { get; private set; }
        }

        internal class IniFileCache : IConfigKVProvider
        {
            private readonly Action<LogEventArgs.SeverityEn, string> m_log;

            [NotNull]
            internal Dictionary<string, KvInfo> Data = new Dictionary<string, KvInfo>(StringComparer.OrdinalIgnoreCase);
            
            public IniFileCache(Action<LogEventArgs.SeverityEn, string> a_log)
            {
                m_log = a_log;
            }

            internal ConfigReplacementDelegate GetReplacer()
            {
                return (k, n) =>
                {
                    KvInfo info;
                    // Node names play no role for .ini keys, and lookups ignore case.
                    if (!Data.TryGetValue(k, out info))
                        return null;
                    return new ReplacementInfo(k, null, info);
                };
            }

            internal IniFileCache Read(string a_iniFile)
            {
                m_log.Invoke(LogEventArgs.SeverityEn.INFO, "Reading keys from " + a_iniFile + " ...");
                // Reads the whole file into memory and parses it; each parsed element carries key,
                // value, comment and section.
                var parsed = IniFileElement.Parse(new StringReader(File.ReadAllText(a_iniFile)));
                ContentHash = 0;
                var data = new Dictionary<string, KvInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (var keyVal in parsed)
                {
                    // A value is sensitive when its section name contains "sensitive" or
                    // "security" in any case, e.g. [Security] or [db.sensitive].
                    var kvInfo = new KvInfo(keyVal.Key, keyVal.Comment, ConfigReplacer.SRC_NAME_INI, keyVal.Value,
                        a_secSensitve: keyVal.Section.IndexOf("sensitive", StringComparison.OrdinalIgnoreCase) >= 0 || keyVal.Section.IndexOf("security", StringComparison.OrdinalIgnoreCase) >= 0

                        );
                    // A key repeated in the file, even in another section, keeps the last value.
                    data[keyVal.Key] = kvInfo;
                    ContentHash += kvInfo.ContentHash;
                }
                m_log.Invoke(LogEventArgs.SeverityEn.INFO, data.Count + " keys read.");

                // The new dictionary replaces the old one, so a cache still sharing the old
                // dictionary keeps it unchanged.
                ReplaceData(data);
                return this;
            }

            public IEnumerable<string> GetAllKeys()
            {
                // Live view of the current dictionary's keys.
                return Data.Keys;
            }

            public IEnumerable<KvInfo> GetAllKeysAndValues()
            {
                return GetAllKeys().Select(GetKV).Where(kv => kv != null);
            }

            public KvInfo GetKV(string a_key)
            {
                KvInfo result;
                if (!Data.TryGetValue(a_key, out result))
                    return null;
                return result;
            }

            public int ContentHash { get; private set; }

            public void ReplaceData(Dictionary<string, KvInfo> a_data )
            {
                Data = a_data ?? new Dictionary<string, KvInfo>(StringComparer.OrdinalIgnoreCase);
                ContentHash = 0;
                // ContentHash is recomputed from the entries of the dictionary just taken over.
                foreach(var kv in Data.Values)
                    ContentHash += kv.ContentHash;
            }
        }

        internal class SecurityDecryptor
        {
            /// <summary>
            /// Key name looked up in the initial .ini data.
            /// </summary>
            public const string CONFIG_SECURITY_KEY_NAME = "common.param.security_key";
            private readonly ConfigReplacer _owner;
            private string _securityKey;

            public SecurityDecryptor(ConfigReplacer owner)
            {
                _owner = owner;
            }

            public void Init(string securityKey, SecurityPasswordRequestDeleage securityPasswordRequestDeleage)
            {
                try
                {
                    // The configured value is turned into the key. If that fails, the password
                    // handler is asked and its answer is turned into a key instead; without a
                    // password the original exception propagates.
                    _securityKey = SecurityOperation.GetKeyFromData(securityKey);
                }
                catch
                {
                    var strPass = securityPasswordRequestDeleage?.Invoke(_owner);
                    if (string.IsNullOrEmpty(strPass))
                        throw;
                    _securityKey = SecurityOperation.CreateKey(strPass);
                }
            }

            public void DecryptValue(KvInfo kvInfo)
            {
                // Without a key nothing is decrypted, and values not recognised as encrypted stay
                // as they are.
                if (IsKeyValid())
                {
                    if (SecurityOperation.IsTextEncrypted(kvInfo?.Value))
                    {
                        var str = SecurityOperation.Decrypt(kvInfo.Value, _securityKey);
                        kvInfo.SetValue(str);
                    }
                }
            }

            public string DecryptValue(string value)
            {
                if (IsKeyValid() && SecurityOperation.IsTextEncrypted(value))
                {
                    return SecurityOperation.Decrypt(value, _securityKey);
                }
                return value;
            }

            public string Decrypt(string a_str)
            {
                // Decrypt and Encrypt return the input unchanged while no key is set.
                if (!IsKeyValid()) return a_str;
                return SecurityOperation.Decrypt(a_str, _securityKey);
            }

            public string Encrypt(string a_str)
            {
                if (!IsKeyValid()) return a_str;
                return SecurityOperation.Encrypt(a_str, _securityKey);
            }

            private bool IsKeyValid()
            {
                return !string.IsNullOrEmpty(_securityKey);
            }
        }

        /// <summary>
        /// Connection string for the key table; assign it before Replace to use another one than
        /// VSFE.CONFIG_DB.
        /// </summary>
        public ConnectionStringSettings ConfigDbConnectionString;

        /// <summary>
        /// Template after inlining of external sections. The replacement passes work on copies of
        /// it, and the in-memory passes use it to find elements and VCONFIG comments.
        /// </summary>
        public XDocument OrgInlinedConfig;

        /// <summary>
        /// Private ConfigurationElement field behind IsReadOnly, toggled by
        /// ReplaceSectionByMetadata.
        /// </summary>
        private static readonly FieldInfo Sm_elementReadonlyFI =
            typeof(ConfigurationElement).GetField("_bReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
        #endregion .:private:.
    }
}
