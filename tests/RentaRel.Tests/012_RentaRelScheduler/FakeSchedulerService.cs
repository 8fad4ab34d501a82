using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace RentaRel.Tests.RentaRelScheduler
{
  /// <summary>
  /// The Scheduler REST service as the tests see it: answers POST /api/token with the configured status and
  /// token, and keeps the last request. The site's settings naming it are put in place first.
  /// </summary>
  internal sealed class FakeSchedulerService
  {
    public const string Url = "http://127.0.0.1:18091";
    public const string SecretKey = "test-secret-key";
    public static readonly FakeSchedulerService Instance = new FakeSchedulerService();

    static FakeSchedulerService()
    {
      // The settings go into the test run's configuration file (in the output folder), as a site's Web.config has them.
      var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
      var settings = configuration.AppSettings.Settings;
      foreach (var pair in new[]
      {
        new[] { "schedulerServiceRestApiUrl", Url + "/" }, new[] { "schedulerServiceName", "scheduler" }, new[] { "schedulerRestApiSecretKey", SecretKey },
        new[] { "schedulerPermissionsFull", "SchedulerAdmins; Operators" }, new[] { "schedulerPermissionsReadOnly", "SchedulerViewers" }
      })
      {
        settings.Remove(pair[0]);
        settings.Add(pair[0], pair[1]);
      }
      configuration.Save(ConfigurationSaveMode.Modified);
      ConfigurationManager.RefreshSection("appSettings");
    }

    private FakeSchedulerService()
    {
      var listener = new HttpListener();
      listener.Prefixes.Add(Url + "/");
      listener.Start();
      new Thread(() =>
      {
        while (true)
        {
          var context = listener.GetContext();
          using (var reader = new StreamReader(context.Request.InputStream))
            LastBody = reader.ReadToEnd();
          LastPath = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
          var bytes = Encoding.UTF8.GetBytes(Answer);
          context.Response.StatusCode = Status;
          context.Response.ContentType = "application/json";
          context.Response.OutputStream.Write(bytes, 0, bytes.Length);
          context.Response.Close();
        }
      }) { IsBackground = true }.Start();
    }

    public int Status = 200;
    public string Answer = "\"token\"";
    public string LastBody;
    public string LastPath;

    /// <summary>
    /// Answers with a JWT whose payload is the given JSON.
    /// </summary>
    public void AnswerToken(string a_payloadJson)
    {
      Status = 200;
      var payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(a_payloadJson)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
      Answer = "\"eyJhbGciOiJIUzI1NiJ9." + payload + ".c2lnbmF0dXJl\"";
    }
  }
}
