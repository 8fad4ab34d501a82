/*
 * Entry point that runs DocumentHostService under Topshelf. It first applies config replacement,
 * sets the NLog source name and gets the logger. Next it optionally starts the default node
 * environment and hooks unhandled exceptions. It then reads the service names, defaulting each to
 * "VDSHost", and maps Topshelf's exit code onto the process exit code.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using NLog;
using Topshelf;
using RentaRel.Document.Services.Host.Wcf;
using RentaRel.Framework.Environment.Configuration;

namespace RentaRel.Document.Services.Host
{
    [ExcludeFromCodeCoverage]
    public class Program
    {
        private static Logger _logger;
        /// <summary>
        /// Flushes at once because a terminating exception may end the process before NLog writes
        /// its buffered events.
        /// </summary>
        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string terminatedString = e.IsTerminating ? "terminating" : "not terminating";
            _logger.Fatal((Exception)e.ExceptionObject, "Unhandled Exception (" + terminatedString + ")");
            LogManager.Flush();
        }

        public static void Main(string[] args)
        {
            try
            {
                CommonNodeEnvSetup.ConfigReplacerOnly();
                GlobalDiagnosticsContext.Set("sourceName", "DocumentHost");
                // The logger is fetched only after config replacement and the source name are set.
                // An exception raised before this line leaves _logger null.
                _logger = LogManager.GetLogger(DocumentWcfService.LoggerName);
                CommonNodeEnvSetup.StartDefaultNodeEnvOptionally();
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
                
                var topShelfExitCode = HostFactory.New(
                    x =>
                    {
                        // These keys are read here directly. A missing or empty value falls back
                        // to "VDSHost".
                        var serviceName = ConfigurationManager.AppSettings["VDSHostServiceName"];
                        var serDisplName = ConfigurationManager.AppSettings["VDSHostDisplayName"];
                        var serviceDescription = ConfigurationManager.AppSettings["VDSHostDescription"];
                        serviceName = string.IsNullOrEmpty(serviceName) ? "VDSHost" : serviceName;
                        serDisplName = string.IsNullOrEmpty(serDisplName) ? "VDSHost" : serDisplName;
                        serviceDescription = string.IsNullOrEmpty(serviceDescription) ? "VDSHost" : serviceDescription;

                        x.Service<DocumentHostService>(s =>
                        {
                            // Every service instance Topshelf builds gets the same static logger.
                            s.ConstructUsing(name => new DocumentHostService(_logger));
                            s.WhenStarted(tc => tc.Start());
                            s.WhenStopped(tc => tc.Stop());
                        });
                        x.RunAsLocalSystem();
                        x.SetDescription(serviceDescription);
                        x.SetDisplayName(serDisplName);
                        x.SetServiceName(serviceName);
                    }).Run();
                Environment.ExitCode = (int)topShelfExitCode;
            }
            catch (Exception ex)
            {
                // _logger is null when the failure came before the logger was created, so the
                // console is used instead.
                if (_logger != null)
                {
                    _logger.Fatal(ex, "The service terminated abnormally");
                    LogManager.Flush();
                    LogManager.Shutdown();
                    _logger.Error(ex.ToString());
                }
                else
                {
                    Console.WriteLine("The service terminated abnormally");
                    Console.WriteLine(ex.ToString());
                }
                // An exception anywhere in setup or in Run ends with Topshelf's AbnormalExit code.
                Environment.ExitCode = (int)TopshelfExitCode.AbnormalExit;
            }
        }
    }
}
