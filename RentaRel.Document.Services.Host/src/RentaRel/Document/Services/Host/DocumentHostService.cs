/*
 * Runs the document service as a host with a Start/Stop lifecycle. Start logs memory figures,
 * checks the license and builds a Libre conversion server that Ctrl+C can cancel. It optionally
 * registers version-server types, composes the generators and converters, and opens a
 * single-instance WCF host whose first endpoint gets the configured culture. Stop releases the
 * services and closes the host, and both steps report status through the default environment node.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Management;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using NLog;
using RentaRel.archITekt.Core.License.Architekt;
using RentaRel.archITekt.Core.VersionServer;
using RentaRel.Document.Services.Api;
using RentaRel.Document.Services.Api.Conversion;
using RentaRel.Document.Services.Conversion.LibreServer;
using RentaRel.Document.Services.Conversion.MHTML;
using RentaRel.Document.Services.Core.API.Html;
using RentaRel.Document.Services.Core.API.Implementation;
using RentaRel.Document.Services.Core.Configuration.Conversion;
using RentaRel.Document.Services.Host.Behaviours;
using RentaRel.Document.Services.Host.Wcf;
using RentaRel.Framework;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.VersionServer.Impl.Config;
using RentaRel.VersionServer.Impl.Integration;
using RentaRel.VersionServer.Integration;

namespace RentaRel.Document.Services.Host
{
    [ExcludeFromCodeCoverage]
    public class DocumentHostService
    {
        private IDocumentServices _documentServices;
        private ServiceHost _serviceHost;
        /// <summary>
        /// Static, so each new instance replaces the logger that all instances share.
        /// </summary>
        private static Logger _logger;
        /// <summary>
        /// Set only while Start runs, so the Ctrl+C handler can cancel the token handed to
        /// converter initialization.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSourceOnStart;

        /// <summary>
        /// Does nothing unless the default environment node has been started.
        /// </summary>
        private static void SetStatus(string a_status)
        {
            EnvNode envNode = EnvNode.Default;
            if (envNode.IsStarted)
                envNode.SetStatus(a_status, true);
        }

        public DocumentHostService(Logger logger)
        {
            _logger = logger;
        }

        public void Stop()
        {
            // Services are disposed before the host closes. The null-conditional calls let Stop
            // run even when Start never created them. Errors are logged, then rethrown to the
            // caller.
            try
            {
                SetStatus("STOPPING");
                _documentServices?.Dispose();
                _documentServices = null;
                _serviceHost?.Close();
                _serviceHost = null;
                SetStatus("STOPPED");
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Cancelling stops the Libre server's Init, which then makes Start return without opening
        /// the host.
        /// </summary>
        private void HandleCancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            _cancellationTokenSourceOnStart?.Cancel();
        }

        public void Start()
        {
            try
            {
                SetStatus("STARTING");
                // The field and the local share one source. It is disposed when this block ends,
                // and the finally clears the field and unsubscribes the handler.
                using (var cts = _cancellationTokenSourceOnStart = new CancellationTokenSource())
                {
                    try
                    {
                        // WMI reports these Win32_OperatingSystem sizes in kilobytes, hence each
                        // value is multiplied by 1024. Any failure here is only logged at Info,
                        // and startup goes on.
                        using (var managementObjectSearcher = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_OperatingSystem")))
                        using (var managementObjectCollection = managementObjectSearcher.Get())
                            foreach (var managementObject in managementObjectCollection.Cast<ManagementObject>())
                            {
                                _logger.Info(
                                    "Total Visible Memory: {0}",
                                    FormatBytes(Convert.ToInt64(managementObject["TotalVisibleMemorySize"])*1024));
                                _logger.Info(
                                    "Free Physical Memory: {0}",
                                    FormatBytes(Convert.ToInt64(managementObject["FreePhysicalMemory"])*1024));
                                _logger.Info(
                                    "Total Virtual Memory: {0}",
                                    FormatBytes(Convert.ToInt64(managementObject["TotalVirtualMemorySize"])*1024));
                                _logger.Info(
                                    "Free Virtual Memory: {0}",
                                    FormatBytes(Convert.ToInt64(managementObject["FreeVirtualMemory"])*1024));
                            }
                    }
                    catch (Exception e)
                    {
                        _logger.Info("Cannot obtain available memory information: {0}", e.Message);
                    }
                    // If this check throws, the outer catch logs and rethrows before any converter
                    // or host exists.
                    new ArchitektLicense(ArchitektComponents.VDS).EnsureCanStart();

                    Console.CancelKeyPress += HandleCancelKeyPress;

                    // The address is only logged. The ServiceHost below is built without base
                    // addresses, so its endpoints come from the service model configuration.
                    var hostAddress = ConfigurationManager.AppSettings["VDSHostSvcAddress"];
                    if (!string.IsNullOrWhiteSpace(hostAddress))
                    {
                        _logger.Info("Listening on: " + hostAddress);
                    }

                    var converter = CreateLibreDocumentConverter(_cancellationTokenSourceOnStart.Token);
                    // A null converter means Init failed or was cancelled. Start returns without
                    // opening the host or setting "OK", but the finally still runs.
                    if (converter == null)
                    {
                        return;
                    }
                    // Runs only after the converter started, so an aborted start registers
                    // nothing.
                    TryRegisterVersionServer();
                    var htmlConverter = new MhtmlDocumentConverter(new DocumentToHtmlConverter());
                    // The MHTML converter is listed ahead of the Libre server.
                    var docConverter = new CompositeDocumentConverter(new IDocumentConverter[] { htmlConverter, converter });
                    var generator = new DocumentGenerator();
                    _documentServices = new DocumentServices(generator, docConverter);

                    // Closes any host left from an earlier Start before a new one replaces it.
                    _serviceHost?.Close();
                    _serviceHost = new ServiceHost(new DocumentWcfService(_documentServices, generator.Repository));
                    // A ServiceHost built around an existing object requires single instance mode,
                    // so it is set again here explicitly.
                    _serviceHost.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;

                    // A missing key throws; an unknown culture name makes the CultureInfo
                    // constructor throw instead. Either way the outer catch logs and rethrows.
                    var appCultureInfo = ConfigurationManager.AppSettings["AppCulture"];
                    if (appCultureInfo == null)
                        throw new ConfigurationErrorsException("Language culture is not specified in application settings." +
                            "Please configure the 'AppCulture' key in AppSettings.config with a value of the language code (i.e. \"en-US\").");
                    _logger.Info("Culture settings: " + appCultureInfo);
                    var cultureInfo = new CultureInfo(appCultureInfo);
                    // Must be added before Open, since ApplyDispatchBehavior runs during Open.
                    // Only the first endpoint gets it, and First throws if there is none.
                    _serviceHost.Description.Endpoints.First().Behaviors.Add(new CultureInitializerBehavior(cultureInfo));

                    // Affects only the thread running Start; service calls get their culture from
                    // the initializer.
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                    _logger.Info("Current thread culture: " + Thread.CurrentThread.CurrentCulture.IetfLanguageTag);
                    _serviceHost.Open();
                    SetStatus("OK");
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
            finally
            {
                Console.CancelKeyPress -= HandleCancelKeyPress;
                _cancellationTokenSourceOnStart = null;
            }
        }

        /// <summary>
        /// A missing section, a section of another type, or no LibreConverter element all throw.
        /// When the server's Init returns false, the server is disposed and null is returned.
        /// </summary>
        private IDocumentConverter CreateLibreDocumentConverter(CancellationToken token)
        {
            var documentConverterConfigurationSection = ConfigurationManager.GetSection("DocumentConverter")
                                                            as DocumentConverterConfigurationSection;
            if (documentConverterConfigurationSection?.LibreConverter == null)
            {
                throw new ConfigurationErrorsException(
                    "Converter configuration section is missing or invalid: " + nameof(DocumentConverterConfigurationSection));
            }
            LibreConverterConfigurationElement configurationElement = documentConverterConfigurationSection.LibreConverter;
            if (configurationElement == null)
            {
                throw new ConfigurationErrorsException("Unable to read Libre converter from the section: " + nameof(DocumentConverterConfigurationSection));
            }

            LibreConfigurationServer converterConfig = GetConverterConfiguration(configurationElement);

            var server = new LibreConversionServer();
            if (!server.Init(converterConfig, token))
            {
                server.Dispose();
                server = null;
            }
            return server;
        }

        /// <summary>
        /// Parses each text setting and throws naming the key on the first failure. For example,
        /// WorkTimeOut "abc" fails int parsing. bool.TryParse accepts "true" or "False" in any
        /// case, but not "1".
        /// </summary>
        private static LibreConfigurationServer GetConverterConfiguration(
            LibreConverterConfigurationElement configurationElement)
        {
            int workTimeOut;
            if (!int.TryParse(configurationElement.WorkTimeOut, out workTimeOut))
            {
                throw new ConfigurationErrorsException(
                    "Invalid value for the 'WorkTimeOut' key: " + configurationElement.WorkTimeOut);
            }

            bool forceCleanWorkingPath;
            if (!bool.TryParse(configurationElement.ForceCleanWorkingPath, out forceCleanWorkingPath))
            {
                throw new ConfigurationErrorsException(
                    "Invalid value for the 'ForceCleanWorkingPath' key: " + configurationElement.ForceCleanWorkingPath);
            }

            int workerAmount;
            if (!int.TryParse(configurationElement.WorkerAmount, out workerAmount))
            {
                throw new ConfigurationErrorsException(
                    "Invalid value for the 'WorkerAmount' key: " + configurationElement.WorkerAmount);
            }

            int startingPort;
            if (!int.TryParse(configurationElement.StartingPort, out startingPort))
            {
                throw new ConfigurationErrorsException(
                    "Invalid value for the 'StartingPort' key: " + configurationElement.StartingPort);
            }
            return new LibreConfigurationServer
            {
                LibreConverterJarPath = System.IO.Path.GetFullPath(configurationElement.LibreConverterJarPath),
                InitialDocumentPath = System.IO.Path.GetFullPath(configurationElement.InitialDocumentPath),
                RootPath = System.IO.Path.GetFullPath(configurationElement.RootPath),
                BinPath = System.IO.Path.GetFullPath(configurationElement.BinPath),

                WorkTimeOut = workTimeOut,
                ForceCleanWorkingPath = forceCleanWorkingPath,
                WorkerAmount = workerAmount,
                StartingPort = startingPort
            };
        }

        /// <summary>
        /// Does nothing unless the connection string "CONNECT_STRING_VERSION_SERVER" exists. The
        /// returned configuration's type decides which context the cached version server uses.
        /// </summary>
        private static void TryRegisterVersionServer()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["CONNECT_STRING_VERSION_SERVER"];
            if (connectionString == null)
            {
                return;
            }
            ObjectBuilder.RegisterType<IVersionServerRightsService, ReadOnlyRightsService>();
            ObjectBuilder.RegisterType<IVersionServerUserRoleProvider, VersionServerOwinUserRoleProvider>();
            // The context manager is registered as a singleton; the two types above use the
            // default scope.
            ObjectBuilder.RegisterType<IVersionServerContextManager, AppSettingsOverrideDecorator<WindowsIdentityVersionServerContextManager>>(Scope.Singleton);

            var config = ObjectBuilder.CurrentContainer.RegisterVersionServer("CONNECT_STRING_VERSION_SERVER", "Default");

            var cachedDbConfig = config as IDataContextConfiguration<IDatabaseConfiguration>;
            if (cachedDbConfig != null)
            {
                // Create a special "Cached" context kind on top of the default for the cached version server
                cachedDbConfig.Setup<RentaRel.Framework.Data.SimpleDataContextManager>()
                    .Use2ndLevelCache()
                    .UseBroker()
                    .RegisterSimpleContextWrappedInstanceAs("Cached");

                // create the cached versionserver on top of the "Cached" db context instead of default
                ObjectBuilder.CurrentContainer.RegisterCachedVersionServer("Cached");
            }
            else
            {
                ((config as IFileSystemConfiguration))?.UseWorkingDirectoryWatcher();
                ObjectBuilder.CurrentContainer.RegisterCachedVersionServer("Default");
            }
        }

        /// <summary>
        /// Walks from GB down to Bytes and uses the first unit smaller than the value, with up to
        /// two decimals. For 1536, GB and MB are too big, and 1536 &gt; 1024 gives "1.5 KB".
        /// Exactly 1024 is not greater than 1024, so it prints "1024 Bytes". Zero and negative
        /// inputs reach the final return.
        /// </summary>
        private static string FormatBytes(long bytes)
        {
            var types = new[] {"GB", "MB", "KB", "Bytes"};
            var sizeOfType = (long) Math.Pow(1024, types.Length - 1);

            foreach (var type in types)
            {
                if (bytes > sizeOfType)
                    return $"{decimal.Divide(bytes, sizeOfType):##.##} {type}";

                sizeOfType /= 1024;
            }

            return "0 Bytes";
        }
    }
}
