/*
 * Contracts for the token parser service: the request carries no data, and the response wraps one
 * SystemTokenDC.
 */
using System.Runtime.Serialization;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Services.Structures
{
  [DataContract(Name = "GetSystemTokenRequest", Namespace = "http//vendor.example/TokenParserService")]
  public class GetSystemTokenRequest
  {
  }

  [DataContract]
  public class GetSystemTokenResponse
  {   
    [DataMember]
    public SystemTokenDC SystemToken { get; set; }
  }
}
