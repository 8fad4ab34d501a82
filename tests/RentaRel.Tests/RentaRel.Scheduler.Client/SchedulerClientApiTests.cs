/*
 * Drives the Scheduler client and reverse proxy against the shared fake service. Each test sets
 * the fake's status and answer, makes one call, then checks both what came back and what the fake
 * recorded as the last path, body or cookie. The fake is one instance with mutable fields. So the
 * tests share a collection, which makes them run one at a time, and a test that changes the
 * content type puts it back.
 */
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.Scheduler.Client;
using RentaRel.Scheduler.Contracts;
using Xunit;

namespace RentaRel.Tests.RentaRelScheduler
{
  [Collection("Scheduler service")]
  public class SchedulerClientApiTests
  {
    private readonly FakeSchedulerService m_service = FakeSchedulerService.Instance;

    private static TokenBody Body(string a_secretKey = FakeSchedulerService.SecretKey) => new TokenBody
    {
      SecretKey = a_secretKey,
      TokenData = new TokenData { UserName = "anna", Permissions = new[] { Permission.Read, Permission.Write } }
    };

    [Fact]
    public async Task GetTokenAsync_PostsTheBodyAsJsonAndReturnsTheToken()
    {
      m_service.Status = 200;
      m_service.Answer = "\"a.b.c\"";

      var token = await new SchedulerClientApi(FakeSchedulerService.Url).GetTokenAsync(Body());

      Assert.Equal("a.b.c", token);
      Assert.Equal("POST /api/token", m_service.LastPath);
      // Permissions are expected in the body as the numbers 0 and 1, not as the names Read and
      // Write.
      Assert.Equal("{\"SecretKey\":\"test-secret-key\",\"TokenData\":{\"UserName\":\"anna\",\"Permissions\":[0,1]}}", m_service.LastBody);
    }

    [Fact]
    public void GetToken_ATokenRefusedForAWrongSecretIsServiceUnavailable()
    {
      // Status is 200, so the 401 can only come from the fake's secret-key check, which the client
      // must report as the service being unavailable.
      m_service.Status = 200;

      var exception = Assert.Throws<ServiceUnavailableException>(() => new SchedulerClientApi(FakeSchedulerService.Url).GetToken(Body("wrong-key")));

      Assert.Equal("Usługa Scheduler jest niedostępna.", exception.Message);
    }

    [Theory]
    [InlineData(403, "{\"error\":\"Write permission required\"}")]
    [InlineData(200, "[{\"Name\":\"nightly\"}]")]
    public void ReverseProxy_PassesTheServicesStatusAndAnswerWithTheTokenCookie(int a_status, string a_answer)
    {
      m_service.Status = a_status;
      m_service.Answer = a_answer;
      var output = new StringWriter();
      var context = TestWeb.NewRequest("http://localhost/");
      // The worker request writes the proxy's response into output, so the test reads the
      // forwarded body as a caller would get it.
      context = new HttpContext(new SimpleWorkerRequest("scheduler-rest-proxy", "page=2", output));
      context.Request.Cookies.Add(new HttpCookie("scheduler.token", "a.b.c"));

      new SchedulerReverseProxy().ProcessRequest(context);
      // Flushing writes the buffered answer into output before it is compared.
      context.Response.Flush();

      Assert.Equal(a_status, context.Response.StatusCode);
      Assert.Equal(a_answer, output.ToString());
      Assert.Equal("scheduler.token=a.b.c", m_service.LastCookie);
    }

    [Fact]
    public void ReverseProxy_ANonJsonFailureKeepsItsStatusAndAnswerButShowsNoExceptionOrHeaders()
    {
      m_service.Status = 502;
      m_service.Answer = "Bad gateway";
      m_service.ContentType = "text/plain";
      var output = new StringWriter();
      var context = TestWeb.NewRequest("http://localhost/");
      context = new HttpContext(new SimpleWorkerRequest("scheduler-rest-proxy", "", output));

      try
      {
        new SchedulerReverseProxy().ProcessRequest(context);
        context.Response.Flush();
      }
      finally
      {
        // Restored even when the proxy throws, since the other tests expect JSON from the shared
        // fake.
        m_service.ContentType = "application/json";
      }

      Assert.Equal(502, context.Response.StatusCode);
      Assert.EndsWith("Bad gateway", output.ToString());
      Assert.DoesNotContain("WebException", output.ToString());
      Assert.DoesNotContain("text/plain", output.ToString());
    }

    [Fact]
    public async Task GetTokenAsync_AnUnreachableServiceIsServiceUnavailable()
    {
      // Nothing is expected to listen on port 1, so the failed connection itself must come out as
      // ServiceUnavailableException.
      await Assert.ThrowsAsync<ServiceUnavailableException>(() => new SchedulerClientApi("http://127.0.0.1:1").GetTokenAsync(Body()));
    }
  }
}
