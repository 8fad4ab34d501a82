/*
 * Requests a token from the scheduler service by posting a TokenBody to the base URI plus
 * "/api/token" and deserializing the reply as a string, in both an async and a blocking form. Both
 * forms turn an HttpRequestException into ServiceUnavailableException, so callers handle one
 * failure type for transport errors.
 */
using System.Net.Http;
using System.Threading.Tasks;
using RentaRel.Scheduler.Client.Infrastructure;
using RentaRel.Scheduler.Client.Libs;
using RentaRel.Scheduler.Client.Properties;
using RentaRel.Scheduler.Contracts;

namespace RentaRel.Scheduler.Client
{
    public class SchedulerClientApi
    {
        private readonly string _uri;
        private string Url => _uri + "/api/token";

        public SchedulerClientApi(string uri)
        {
            _uri = uri;
        }

        public async Task<string> GetTokenAsync(TokenBody tokenBody)
        {
            try
            {
                var request = await new HttpRequestClient().SendAsync(Url, tokenBody, HttpMethod.Post);
                // Only HttpRequestException is translated; anything else thrown here, such as from
                // deserialization, is not caught and propagates as is.
                return JsonConvert.Deserialize<string>( request);
            }
            catch (HttpRequestException e)
            {
                throw new ServiceUnavailableException(Lang.ServiceUnavailableException, e);
            }
        }

        public string GetToken(TokenBody tokenBody)
        {
            try
            {
                var request = new HttpRequestClient().Send(Url, tokenBody, HttpMethod.Post);
                return JsonConvert.Deserialize<string>(request);
            }
            catch (HttpRequestException e)
            {
                throw new ServiceUnavailableException(Lang.ServiceUnavailableException, e);
            }
        }
    }   
}
