using System.Threading.Tasks;
using RentaRel.Scheduler.Client;
using RentaRel.Scheduler.Contracts;
using Xunit;

namespace RentaRel.Tests.RentaRelScheduler
{
  [Collection("Scheduler service")]
  public class SchedulerClientApiTests
  {
    private readonly FakeSchedulerService m_service = FakeSchedulerService.Instance;

    private static TokenBody Body() => new TokenBody
    {
      SecretKey = "key",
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
      Assert.Equal("{\"SecretKey\":\"key\",\"TokenData\":{\"UserName\":\"anna\",\"Permissions\":[0,1]}}", m_service.LastBody);
    }

    [Theory]
    [InlineData(401)]
    [InlineData(503)]
    public void GetToken_ARefusalIsServiceUnavailable(int a_status)
    {
      m_service.Status = a_status;
      m_service.Answer = "{}";

      var exception = Assert.Throws<ServiceUnavailableException>(() => new SchedulerClientApi(FakeSchedulerService.Url).GetToken(Body()));

      Assert.Equal("Usługa Scheduler jest niedostępna.", exception.Message);
    }

    [Fact]
    public async Task GetTokenAsync_AnUnreachableServiceIsServiceUnavailable()
    {
      await Assert.ThrowsAsync<ServiceUnavailableException>(() => new SchedulerClientApi("http://127.0.0.1:1").GetTokenAsync(Body()));
    }
  }
}
