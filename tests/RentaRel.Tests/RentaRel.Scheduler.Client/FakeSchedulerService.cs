using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace RentaRel.Tests.RentaRelScheduler
{
  /// <summary>
  /// The Scheduler REST service as the tests see it: answers with the configured status and answer (401 for a
  /// token asked with another secret key), and keeps the last request. The test run's App.config names it as a site's Web.config does.
  /// </summary>
  internal sealed class FakeSchedulerService
  {
    public const string Url = "http://127.0.0.1:18091";
    public const string SecretKey = "test-secret-key";
    public static readonly FakeSchedulerService Instance = new FakeSchedulerService();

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
          LastCookie = context.Request.Headers["Cookie"];
          LastPath = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
          var bytes = Encoding.UTF8.GetBytes(Answer);
          // As the service does, a token asked for with another secret key is refused.
          context.Response.StatusCode = LastPath == "POST /api/token" && !LastBody.Contains("\"SecretKey\":\"" + SecretKey + "\"") ? 401 : Status;
          context.Response.ContentType = ContentType;
          context.Response.ContentLength64 = bytes.Length;
          context.Response.OutputStream.Write(bytes, 0, bytes.Length);
          context.Response.Close();
        }
      }) { IsBackground = true }.Start();
    }

    public int Status = 200;
    public string Answer = "\"token\"";
    public string ContentType = "application/json";
    public string LastBody;
    public string LastPath;
    public string LastCookie;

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
