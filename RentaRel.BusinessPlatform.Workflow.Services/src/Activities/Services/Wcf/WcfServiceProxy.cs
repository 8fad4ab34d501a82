/*
 * Lets workflow activities list, inspect and call the methods of generated service client types
 * through reflection, invoking them on one client object. The constructor builds a catalog from
 * each client type's name to its declared public instance methods, and every lookup goes through
 * that catalog. If exactly one client type is given, it becomes the default used whenever a caller
 * passes a blank client name. Design-time instances hold no client object, so they can answer
 * metadata queries but Invoke throws on them.
 */
using MappingsMechanismBLL.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RentaRel.BusinessPlatform.Common.Web.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf
{
    internal sealed class WcfServiceProxy : IWcfServiceProxy
    {
        private readonly object _clientServiceInstance;
        /// <summary>
        /// Set only when there is exactly one client type; otherwise it stays null, so a blank
        /// client name then reaches TryGetValue as a null key, which throws ArgumentNullException.
        /// </summary>
        private readonly string _defaultServiceClientName;
        /// <summary>
        /// Keyed by TypeInfo.Name, the simple type name, so two client types with the same name in
        /// different namespaces make the constructor's Add throw.
        /// </summary>
        private readonly Dictionary<string, MethodInfo[]> _methodsCatalog = new Dictionary<string, MethodInfo[]>();
        private readonly List<TypeInfo> _serviceClients;
        private readonly string _endpointName;
        private readonly string _url;

        private WcfServiceProxy(List<TypeInfo> clientServiceTypeInfos, object clientServiceInstance = null, string url = null, string endpointName = null)
        {
            if (clientServiceTypeInfos == null)
            {
                throw new ArgumentNullException(nameof(clientServiceTypeInfos));
            }
            if (!clientServiceTypeInfos.Any())
            {
                throw new ArgumentException(WorkflowServices.EmptyServiceClientList);
            }
            _serviceClients = clientServiceTypeInfos;
            // For a list holding just OrderServiceClient the default is "OrderServiceClient"; for
            // two types no default is chosen.
            if (_serviceClients.Count == 1)
            {
                _defaultServiceClientName = _serviceClients.First().Name;
            }
            _clientServiceInstance = clientServiceInstance;
            _url = url;
            _endpointName = endpointName;
            foreach (TypeInfo serviceClient in _serviceClients)
            {
                // DeclaredOnly leaves out inherited members, so only methods the client type
                // itself declares are callable or listed.
                _methodsCatalog.Add(serviceClient.Name, serviceClient.GetMethods(
                    BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance));
            }
        }

        /// <summary>
        /// Passes no instance, URL or endpoint, so Invoke on the result always throws
        /// ArgumentException.
        /// </summary>
        public static WcfServiceProxy CreateForDesignTime(List<TypeInfo> clientServiceTypeInfos) => new WcfServiceProxy(clientServiceTypeInfos, null);

        /// <summary>
        /// Requires all four arguments to be non-null; an empty type list is still rejected by the
        /// constructor.
        /// </summary>
        public static WcfServiceProxy CreateForRuntime(List<TypeInfo> clientServiceTypeInfos, object clientServiceInstance, string url, string endpointName)
        {
            if (clientServiceTypeInfos == null)
            {
                throw new ArgumentNullException(nameof(clientServiceTypeInfos));
            }
            if (clientServiceInstance == null)
            {
                throw new ArgumentNullException(nameof(clientServiceInstance));
            }
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }
            if (endpointName == null)
            {
                throw new ArgumentNullException(nameof(endpointName));
            }
            return new WcfServiceProxy(clientServiceTypeInfos, clientServiceInstance, url, endpointName);
        }

        private MethodInfo GetMethod(string functionName, string serviceClientName)
        {
            if (string.IsNullOrWhiteSpace(serviceClientName))
            {
                serviceClientName = _defaultServiceClientName;
            }

            _methodsCatalog.TryGetValue(serviceClientName, out var methods);
            // An unknown client name yields null rather than an exception.
            if (methods == null)
            {
                return null;
            }

            // Throws InvalidOperationException when no method has that name; for overloads the
            // first match in reflection order is taken.
            return methods.First(i => i.Name == functionName);
        }

        public string FindServiceClientByFunctionName(string functionName)
        {
            // Searches every client's methods and returns the name of the first client that has
            // the function, or null (the default pair's key) when none does.
            var result = _methodsCatalog.FirstOrDefault(m => m.Value.Select(sc => sc.Name).Contains(functionName));
            return result.Key;
        }

        public object Invoke(string functionName, string serviceClientName, IDictionary<ParameterInfo, object> parameters)
        {
            if (string.IsNullOrWhiteSpace(serviceClientName))
            {
                serviceClientName = _defaultServiceClientName;
            }
            // Used only to describe the client in error messages, so it may be null.
            var typeInfo = _serviceClients.FirstOrDefault(sc => sc.Name == serviceClientName);

            if (_clientServiceInstance == null)
            {
                throw new ArgumentException($"Client instance is null for '{typeInfo?.FullName ?? "current service contract"}'. URL: '{_url}', endpoint name: '{_endpointName}'");
            }

            // This lookup and GetParameters run before the try block, so their failures are not
            // wrapped in the TargetInvocationException below.
            var serviceMethodInfo = GetMethod(functionName, serviceClientName);

            object result = null;
            var parameterInfos = serviceMethodInfo.GetParameters();
            try
            {
                ParametersExtensions.ValidateParameters(functionName, parameters, parameterInfos);

                // Parametry stanowia teraz KeyValuePair<ParameterInfo, object>
                var input = parameters.Values.ToArray();
                // Arguments are passed by position in the dictionary's value order, so that order
                // must match the method's parameter order.
                result = serviceMethodInfo.Invoke(_clientServiceInstance, input);

                // REF/OUT parameters
                parameters.UpdateOutParameters(input);
            }
            catch (Exception e)
            {
                // Validation, call and copy-back failures all end here and are rethrown with the
                // URL, function name and parameter description, keeping the original exception as
                // inner.
                var parametersDescription = ParametersExtensions.ParametersErrorString(typeInfo, parameters, parameterInfos);
                throw new TargetInvocationException(string.Format(WorkflowServices.WywolanieUslugiSieciowejZwrociloBladAdres0Metoda1,
                                                  _url, functionName, parametersDescription), e);
            }

            return result;
        }

        public IEnumerable<string> GetFunctionList(string serviceClientName)
        {
            if (string.IsNullOrWhiteSpace(serviceClientName))
            {
                serviceClientName = _defaultServiceClientName;
            }
            _methodsCatalog.TryGetValue(serviceClientName, out var methods);
            // Returns null, not an empty sequence, when the client name is not in the catalog.
            return methods?.Select(m => m.Name);
        }

        public IEnumerable<string> GetServiceClientList()
        {
            return _serviceClients.Select(sc => sc.Name);
        }

        public ParameterInfo GetFunctionReturn(string functionName, string serviceClientName)
        {
            var methodInfo = GetMethod(functionName, serviceClientName);
            return methodInfo.ReturnParameter;
        }

        public ParameterInfo[] GetFunctionArguments(string functionName, string serviceClientName)
        {
            var methodInfo = GetMethod(functionName, serviceClientName);
            return methodInfo.GetParameters();
        }

        public ParameterInfo[] GetFunctionInputArguments(string functionName, string serviceClientName)
        {
            var functionInputArguments = GetFunctionArguments(functionName, serviceClientName).Where(i => i.IsInput());
            return functionInputArguments.ToArray();
        }

        public ParameterInfo[] GetFunctionOutputArguments(string functionName, string serviceClientName)
        {
            // Includes both out and ref parameters, so a ref parameter can also appear among the
            // input arguments if IsInput accepts it.
            var functionOutputArguments = GetFunctionArguments(functionName, serviceClientName).Where(i => i.IsOut || i.IsRef());
            return functionOutputArguments.ToArray();
        }
    }
}
