/*
 * Turns a WSDL source into C# client proxy source or client configuration text with the metadata
 * import generator. It compiles proxy source into an in-memory assembly, picks out the
 * ClientBase-style client classes, and wraps them in design-time or runtime proxies. Compiled
 * client types are cached for the whole process, keyed by a SHA-256 hash of the proxy source, so
 * identical source is compiled once. Runtime proxies get their binding and URI from an endpoint
 * looked up by name and have a tracking endpoint behavior attached. Failures are rethrown wrapped
 * with the working folder or inputs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using RentaRel.BusinessPlatform.Common.Web.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.Utils;
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Tracking.ServiceModel;
using RentaRel.Framework.IO;
using VTS2.Base;
using VTS2.Base.DataSource;
using ConfigurationManager = System.Configuration.ConfigurationManager;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf
{
    internal class WcfServiceProxyFactory : IWcfServiceProxyFactory
    {
        /// <summary>
        /// Read once when the type initializes, from the application's client configuration
        /// section; EndpointExists and Address both search its endpoints.
        /// </summary>
        private static readonly ClientSection Sm_clientSection =
            (ClientSection) ConfigurationManager.GetSection("system.serviceModel/client");
        
        /// <summary>
        /// Maps a hash of the proxy source to the valid client types found in its compiled
        /// assembly. The field is static, so all factory instances share it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<TypeInfo>> Sm_proxyTypeCache = new ConcurrentDictionary<string, List<TypeInfo>>();

        /// <summary>
        /// When the first line of the source matches this declaration, the WSDL is treated as
        /// inline XML text instead of a list of paths.
        /// </summary>
        private static readonly string Sm_wsdlStartString = @"<?xml version=""1.0"" encoding=""UTF-8""?>";

        private static readonly NLog.ILogger Sm_logger = NLog.LogManager.GetLogger("Workflow");

        public string GenerateClientProxyContent(string a_wsdlSource)
        {
            // The GUID becomes the prefix of the output file name, so every call writes its own
            // file inside its own temporary directory.
            var uniqueVersion = Guid.NewGuid().ToString();

            var dir = new TempDirectory();
            var result = GenerateClientProxy(dir.Path, uniqueVersion, a_wsdlSource);
            dir.Dispose();

            return result;
        }

        public string GenerateConfigurationContent(string a_wsdlSource)
        {
            var uniqueVersion = Guid.NewGuid().ToString();

            var dir = new TempDirectory();
            var result = GenerateClientConfiguration(dir.Path, uniqueVersion, a_wsdlSource);
            dir.Dispose();

            return result;
        }

        /// <summary>
        /// The design-time proxy receives every valid client type and no endpoint, so it does not
        /// need the client configuration section.
        /// </summary>
        public IWcfServiceProxy CreateOrGetDesignTimeWcfServiceProxy(string a_clientProxyContent)
        {
            IWcfServiceProxy wcfServiceProxy;
            var tempDir = new TempDirectory();
            var workingDir = tempDir.Path;

            Sm_logger.Info($"Creating wcf proxy in '{workingDir}'.");

            try
            {
                wcfServiceProxy =
                    WcfServiceProxy.CreateForDesignTime(GetOrCreateServiceClientTypeInfo(workingDir,
                        a_clientProxyContent));
            }
            catch (Exception e)
            {
                throw new Exception($"Generating design time proxy failed. Working folder: '{workingDir}'", e);
            }

            tempDir.Dispose();

            return wcfServiceProxy;
        }

        public IWcfServiceProxy CreateOrGetWcfServiceProxy(string version, string clientProxyContent, string serviceContractName,
            string endpointName)
        {
            IWcfServiceProxy wcfServiceProxy;
            var tempDir = new TempDirectory();
            var workingDir = tempDir.Path;

            Sm_logger.Info($"Creating wcf proxy in '{workingDir}'.");

            try
            {
                // A cache hit skips compilation, so the working folder stays unused.
                var serviceClientTypes = GetOrCreateServiceClientTypeInfo(workingDir, clientProxyContent);

                // Resolved before the client is created, so a missing endpoint name fails with a
                // clear message before any constructor runs.
                var serviceAddress = GetServiceAddress(endpointName);

                // With exactly one client type, that type is used whatever serviceContractName
                // says. With several, the type whose simple name equals serviceContractName is
                // chosen; if none matches, null reaches CreateServiceClientInstance, fails there,
                // and is rethrown wrapped.
                var clientInstance = serviceClientTypes.Count == 1
                    ? CreateServiceClientInstance(serviceClientTypes.FirstOrDefault(), endpointName)
                    : CreateServiceClientInstance(serviceClientTypes.FirstOrDefault(ti => ti.Name==serviceContractName), endpointName);

                wcfServiceProxy = WcfServiceProxy.CreateForRuntime(serviceClientTypes, clientInstance, serviceAddress, endpointName);
            }
            catch (Exception e)
            {
                throw new Exception($"Generating proxy failed. Working folder: '{workingDir}'", e);
            }

            tempDir.Dispose();

            return wcfServiceProxy;
        }

        private List<TypeInfo> GetOrCreateServiceClientTypeInfo(string workingFolder, string clientProxyContent)
        {
            // Identical proxy text always gives the same key, so it reuses the cached types
            // however many times it is submitted.
            string key = clientProxyContent.GetSHA256Hash();
            // GetOrAdd can run the factory more than once under concurrent misses, but only one
            // result is stored. A factory that throws stores nothing, so the next call tries the
            // compilation again.
            return Sm_proxyTypeCache.GetOrAdd(key, _ => GetServiceClientTypeInfo(workingFolder, clientProxyContent));
        }

        private List<TypeInfo> GetServiceClientTypeInfo(string workingFolder, string clientProxyContent)
        {
            return GetServiceClientTypeInfo(Compile(workingFolder, clientProxyContent));
        }

        private static object CreateServiceClientInstance(TypeInfo clientTypeInfo, string endpointName)
        {
            Sm_logger.Debug($"Service client preparation {clientTypeInfo}.");

            try
            {
                // The binding and URI come from this lookup, which is separate from the client
                // section used by GetServiceAddress.
                var endpoint = QuavazoConfigWcfClientInfoPersister.GetEndp(endpointName);
                
                var paramTypes = new[]{typeof(Binding), typeof(EndpointAddress)};

                // The client class must have a public constructor taking exactly (Binding,
                // EndpointAddress); otherwise the exception below names the expected parameter
                // types.
                var ctor = clientTypeInfo.GetConstructor(paramTypes);

                if (ctor == null)
                {
                    throw new Exception(
                        $"There is no ctor for type: {clientTypeInfo} with parameters: {string.Join(", ", paramTypes.Select(i => i))}");
                }
                
                var clientInstance = ctor.Invoke(new object[]
                {
                    endpoint.Binding,
                    new EndpointAddress(endpoint.Uri)
                });

                AddMessageLogger(clientInstance);

                return clientInstance;
            }
            catch (Exception e)
            {
                throw new Exception($"Creating client proxy instance failed, proxy: '{clientTypeInfo}'", e);
            }
        }

        private static void AddMessageLogger(object clientInstance)
        {
            try
            {
                var tdeb = new TrackingDataEndpointBehavior();
            
                // The behaviors collection is searched by type, so a TrackingDataEndpointBehavior
                // is added at most once per client instance. Dynamic binding needs a public
                // Endpoint property; if it is missing, the binder error is wrapped below.
                if(!((dynamic) clientInstance).Endpoint.Behaviors.Contains(tdeb.GetType()))
                {
                    ((dynamic) clientInstance).Endpoint.Behaviors.Add(tdeb);
                }
            }
            catch (Exception e)
            {
                throw new Exception($"Add WCF trace message logger failed.", e);
            }
        }

        private string GetServiceAddress(string endpointName)
        {
            try
            {
                if (!EndpointExists(endpointName))
                {
                    throw new Exception($"Cannot find endpoint: '{endpointName}'. Make sure that endpoint is provided to runtime and file is compiled.");
                }

                return Address(endpointName);
            }
            catch (Exception e)
            {
                throw new Exception($"Get service address by endpoint '{endpointName}' failed.", e);
            }
        }

        private static bool EndpointExists(string endpointName)
        {
            // Matching is by exact, case-sensitive endpoint name; the Count check short-circuits
            // an empty section.
            return Sm_clientSection.Endpoints.Count > 0 && 
                   Sm_clientSection.Endpoints
                       .OfType<ChannelEndpointElement>()
                       .FirstOrDefault(i => i.Name == endpointName) != null;
        }

        private static string Address(string endpointName)
        {
            // Returns null when no endpoint has the name; GetServiceAddress only calls this after
            // EndpointExists has succeeded.
            return Sm_clientSection.Endpoints
                .OfType<ChannelEndpointElement>()
                .FirstOrDefault(i => i.Name == endpointName)
                ?.Address.ToString();
        }

        private static List<TypeInfo> GetServiceClientTypeInfo(Assembly compiledAssembly)
        {
            Sm_logger.Debug($"Type search in assembly '{compiledAssembly}', location: '{compiledAssembly.Location}'.");

            try
            {
                var communicationInterface = typeof(ICommunicationObject);

                // ClientBase implements ICommunicationObject, so generated client classes pass
                // this filter, along with any other public class that implements it.
                var serviceClientsTypeInfo = compiledAssembly.DefinedTypes
                    .Where(ti => ti.IsPublic && ti.IsClass && ti.ImplementedInterfaces.Contains(communicationInterface))
                    .ToList();

                // The loop runs over a copy because entries are removed from the list inside it.
                foreach (var serviceCommunicationObject in serviceClientsTypeInfo.ToList())
                {
                    // The contract type is taken from the base class's first generic argument, as
                    // in ClientBase<IFoo>. It is compared with the first implemented interface
                    // that carries ServiceContractAttribute, and a class whose two types differ is
                    // dropped with an error log.
                    var firstGenericType = serviceCommunicationObject.BaseType?.GenericTypeArguments[0];

                    var endpointContractInterface = serviceCommunicationObject.ImplementedInterfaces
                        .First(t => t.GetCustomAttribute<ServiceContractAttribute>() != null);

                    if (firstGenericType != endpointContractInterface)
                    {
                        serviceClientsTypeInfo.Remove(serviceCommunicationObject);

                        Sm_logger.Error(
                            $"Interfaces differs: first (generic type of ClientBase): '{firstGenericType}', second (ServiceContractAttribute):{endpointContractInterface}");
                    }
                    else
                    {
                        Sm_logger.Debug(
                            $"Found service client: {serviceCommunicationObject}, base type: {serviceCommunicationObject.BaseType}. Interface name: {serviceCommunicationObject.BaseType.GenericTypeArguments[0]}");
                    }
                }

                // If every candidate was dropped, or none was found, the search fails instead of
                // returning an empty list.
                if (serviceClientsTypeInfo.Count < 1)
                {
                    throw new Exception($"No valid service clients were found.");
                }

                return serviceClientsTypeInfo;
            }
            catch (Exception e)
            {
                throw new Exception("Search type failed", e);
            }
        }

        private static Assembly Compile(string workingFolder, string clientProxyContent)
        {
            Sm_logger.Debug($"Compiling assembly in folder: '{workingFolder}'.");
            
            try
            {
                if (string.IsNullOrWhiteSpace(clientProxyContent))
                {
                    throw new ArgumentException("Service client content is empty.");
                }

                // CodeDOM temporary files go into a separate compilation subfolder of the working
                // folder.
                var compilationFolder = $@"{workingFolder}\compilation";
                System.IO.Directory.CreateDirectory(compilationFolder);

                return WcfServiceCompiler.Compile(compilationFolder, new[] { clientProxyContent });
            }
            catch (Exception e)
            {
                throw new Exception($"Compilation failed. Client proxy content:\n{clientProxyContent}" ,e);
            }
        }

        private string GenerateClientProxy(string workingFolder, string version, string wsdlSource)
        {
            try
            {
                var inputs = GetInputs(workingFolder, wsdlSource);

                var resultCsFileName = $@"{workingFolder}\{version}_generated.cs";

                Sm_logger.Debug($"Working in folder: {workingFolder}");

                using (var provider = new Microsoft.CSharp.CSharpCodeProvider())
                {
                    // Code only: configuration is suppressed, only synchronous methods are
                    // generated, and typed message contracts are produced. The generated C# is
                    // written to resultCsFileName, which is read back below.
                    var options = new ServiceGeneration.Options(provider)
                    {
                        Inputs = inputs,
                        DirectoryArg = workingFolder,
                        ConfigFileArg = null,
                        OutputFileArg = resultCsFileName,
                        NoConfig = true,
                        NoCode = false,
                        SyncMethodOnly = true,
                        AsyncMethods = false,
                        TypedMessages = true
                    };

                    try
                    {
                        var generator = new WcfServiceGenerator(options);
                        generator.ImportServiceContracts();
                    }
                    catch (Exception e)
                    {
                        throw new Exception($"Wcf client proxy generation failed. {PrintInputs(inputs)}", e);
                    }
                }

                // Success is judged only by the output file existing; its content is returned
                // unchanged.
                if (!System.IO.File.Exists(resultCsFileName))
                    throw new Exception($"Wcf service content output file does not exist: '{resultCsFileName}'");

                return System.IO.File.ReadAllText(resultCsFileName);
            }
            catch (Exception e)
            {
                throw new Exception($"Error while creating client proxy file, check location '{workingFolder}'", e);
            }
        }

        private string GenerateClientConfiguration(string workingFolder, string version, string wsdlSource)
        {
            try
            {
                var inputs = GetInputs(workingFolder, wsdlSource);

                var resultConfigFileName = $@"{workingFolder}\{version}_generated.config";

                Sm_logger.Debug($"Working in folder: {workingFolder}");

                using (var provider = new Microsoft.CSharp.CSharpCodeProvider())
                {
                    // Configuration only: code output is suppressed and the config is written to
                    // resultConfigFileName. TypedMessages is left at its default here.
                    var options = new ServiceGeneration.Options(provider)
                    {
                        Inputs = inputs,
                        DirectoryArg = workingFolder,
                        ConfigFileArg = resultConfigFileName,
                        OutputFileArg = null,
                        NoConfig = false,
                        NoCode = true,
                        SyncMethodOnly = true,
                        AsyncMethods = false
                    };

                    try
                    {
                        var generator = new WcfServiceGenerator(options);
                        generator.ImportServiceContracts();
                    }
                    catch (Exception e)
                    {
                        throw new Exception($"Wcf config generation failed. {PrintInputs(inputs)}", e);
                    }
                }

                if (!System.IO.File.Exists(resultConfigFileName))
                    throw new Exception($"Wcf service configuration file does not exist: '{resultConfigFileName}'");

                return System.IO.File.ReadAllText(resultConfigFileName);
            }
            catch (Exception e)
            {
                throw new Exception($"Error while creating configuration file, check location '{workingFolder}'", e);
            }
        }

        private static string[] GetInputs(string workingFolder, string wsdlSource)
        {
            try
            {
                // Only the first line is checked, after leading whitespace is trimmed, against the
                // full declaration with double quotes and UTF-8, ignoring case. A declaration that
                // uses single quotes or leaves out the encoding falls through to path parsing.
                var firstLine = wsdlSource.SplitLines().FirstOrDefault()?.TrimStart();
                
                if (firstLine?.Length > 1 && firstLine.StartsWith(Sm_wsdlStartString, StringComparison.OrdinalIgnoreCase))
                {
                    // The inline WSDL is saved as one uniquely named file, and that single path
                    // becomes the only input.
                    var tempFileName = $@"{workingFolder}\{Guid.NewGuid()}_generated.wsdl";

                    try
                    {
                        System.IO.File.WriteAllText(tempFileName, wsdlSource);
                    }
                    catch (Exception e)
                    {
                        throw new Exception($"WSDL source was recognized as plain text wsdl file & there was an error saving it as temp file '{tempFileName}'.", e);
                    }

                    return new[] {tempFileName};
                }

                var result = new List<string>();

                // Otherwise the source is a list split on pipes and newlines, with whitespace,
                // stray carriage returns and surrounding quotes trimmed and empty entries dropped.
                // Example: "\"C:\wsdl\" | 'svc.xsd'" gives C:\wsdl and svc.xsd.
                foreach (var currentInput in wsdlSource
                    .Split(new[] {"|", "\n"}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(i => i.Trim().Trim('\"', '\''))
                    .Where(i => i.Length > 0))
                {
                    // A directory contributes every file beneath it, at any depth and with any
                    // extension. Any other entry is passed on as given, whether or not it exists.
                    if (System.IO.Directory.Exists(currentInput))
                    {
                        IEnumerable<string> files;

                        try
                        {
                            files = System.IO.Directory
                                    .EnumerateFiles(currentInput, "*.*", System.IO.SearchOption.AllDirectories);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(
                                $"Path '{currentInput}' was recognized as directory. Enumerate files in directory failed.",
                                e);
                        }

                        result.AddRange(files);
                    }
                    else
                    {
                        result.Add(currentInput);
                    }
                }

                return result.ToArray();
            }
            catch (Exception e)
            {
                throw new Exception($"Retrieve inputs from wsdl source failed. Wsdl source:\n{wsdlSource}", e);
            }
        }

        private static string PrintInputs(string[] inputs)
        {
            // Each input is quoted so that empty or space-padded paths stay visible in error
            // messages.
            return $"Passed inputs: {string.Join(", ", inputs.Select(i => $"'{i}'"))}";
        }
    }
}
