using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using RentaRel.Scheduler.Client.Libs;

namespace RentaRel.Scheduler.Client.Infrastructure
{
    /// <summary>
    /// Sends a body as JSON to the Scheduler REST API and returns the text of the answer.
    /// A refused call (status other than 2xx) ends in <see cref="HttpRequestException"/>.
    /// </summary>
    public class HttpRequestClient
    {
        public async Task<string> SendAsync(string url, object body, HttpMethod method)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(method, url))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.Serialize(body), Encoding.UTF8, "application/json");
                }
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
        }

        public string Send(string url, object body, HttpMethod method)
        {
            return Task.Run(() => SendAsync(url, body, method)).GetAwaiter().GetResult();
        }
    }
}
