using System.Collections.Generic;
using System.Reflection;

namespace RentaRel.BusinessPlatform.Common.Web.Services {
  /// <summary>
  /// Calls the operations of a web service through a client proxy generated for it.
  /// </summary>
  public interface IWcfServiceProxy {
    string FindServiceClientByFunctionName(string functionName);

    object Invoke(string functionName, string serviceClientName, IDictionary<ParameterInfo, object> parameters);

    IEnumerable<string> GetFunctionList(string serviceClientName);

    IEnumerable<string> GetServiceClientList();

    ParameterInfo GetFunctionReturn(string functionName, string serviceClientName);

    ParameterInfo[] GetFunctionArguments(string functionName, string serviceClientName);

    ParameterInfo[] GetFunctionInputArguments(string functionName, string serviceClientName);

    ParameterInfo[] GetFunctionOutputArguments(string functionName, string serviceClientName);
  }

  /// <summary>
  /// Generates client proxies of web services from their WSDL and creates proxies from generated code.
  /// </summary>
  public interface IWcfServiceProxyFactory {
    string GenerateClientProxyContent(string a_wsdlSource);

    string GenerateConfigurationContent(string a_wsdlSource);

    IWcfServiceProxy CreateOrGetDesignTimeWcfServiceProxy(string a_clientProxyContent);

    IWcfServiceProxy CreateOrGetWcfServiceProxy(string version, string clientProxyContent, string serviceContractName, string endpointName);
  }
}
