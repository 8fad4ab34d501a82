/*
 * Tests the ASMX SOAP exception extension and the request logging module by calling them directly.
 * TestSecurityConfiguration is one shared instance that registers itself in ObjectBuilder from its
 * static constructor, and tests change its ErrorLevel and SessionAbandonAfterException. Reply
 * writes a canned fault through the stream the extension chained, then passes it a
 * SoapServerMessage forced into the AfterSerialize stage. The logging test reaches the module's
 * private begin and end handlers by reflection. Because the configuration is shared, the session
 * test resets its setting in finally, and the xUnit collection keeps these tests from running in
 * parallel with the rest of that collection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.SessionState;
using System.Xml;
using Microsoft.Owin.Security.Cookies;
using NLog;
using RentaRel.BusinessPlatform.Common.Web.Logging;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.Framework;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformCommonWeb
{
  /// <summary>
  /// The web layer's security settings as the site's configuration would give them.
  /// </summary>
  internal sealed class TestSecurityConfiguration : ISecurityWebConfiguration
  {
    /// <summary>
    /// The field initializer runs before the static constructor body, so Instance is already set
    /// when it is registered. Touching Instance from any test therefore also registers it.
    /// </summary>
    public static readonly TestSecurityConfiguration Instance = new TestSecurityConfiguration();

    static TestSecurityConfiguration()
    {
      ObjectBuilder.RegisterInstance<ISecurityWebConfiguration>(Instance);
    }

    /// <summary>
    /// Only ErrorLevel and SessionAbandonAfterException have setters; the tests switch these two,
    /// and every other setting is fixed.
    /// </summary>
    public ErrorLevel ErrorLevel { get; set; } = ErrorLevel.Release;
    public ContextBoolean SessionAbandonAfterException { get; set; } = ContextBoolean.False;
    public string[] RedirectWhiteList => new string[0];
    public CookieSecureOption CookieSecureOption => CookieSecureOption.Always;
    public bool EnableBusinessLimitsFilter => false;
    public bool RunDiagnosticsMethods => false;
    public ContextBoolean SessionAbandonAfterAccessViolation => ContextBoolean.False;
    public bool SessionFixationPrevention => true;
    public ContextBoolean VerifyPageRights => ContextBoolean.True;
    public bool EncryptQueryString => false;
    public string UrlEncrytpionKey => null;
    public string UrlEncryptionHmacKey => null;
    public string UrlEncryptionInitializationVector => null;
    public bool AllowUnencryptedQueryString => true;
    public bool ControlEncodeContent(string a_key) => true;
    public bool ControlEncodeContent<T>() => true;
    public string SessionCookieName => "ASP.NET_SessionId";
  }

  [Collection("RentaRel.BusinessPlatform.Common.Web web")]
  public class RequestPipelineTests
  {
    /// <summary>
    /// A complete SOAP fault envelope whose faultstring holds connection-string text. In release
    /// mode this text must not reach the reply.
    /// </summary>
    private const string Fault = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>"
      + "<faultcode>soap:Server</faultcode><faultstring>Connection string Server=db;Password=secret is wrong</faultstring></soap:Fault></soap:Body></soap:Envelope>";

    /// <summary>
    /// Runs the extension over a web method's reply as the ASMX runtime does: the reply is written
    /// into the stream the extension chained, then the message passes AfterSerialize.
    /// </summary>
    private static string Reply(ErrorLevel a_level, string a_reply, bool a_failed)
    {
      // The level is set on the shared instance and stays in force after this call returns.
      TestSecurityConfiguration.Instance.ErrorLevel = a_level;
      var output = new MemoryStream();
      var extension = new ExceptionHandlingSoapExtension();
      // The reply goes into the stream ChainStream returned, not into output. What the extension
      // passes on lands in output, which is read only after ProcessMessage.
      var buffer = extension.ChainStream(output);
      var bytes = Encoding.UTF8.GetBytes(a_reply);
      buffer.Write(bytes, 0, bytes.Length);

      // The message is created without running a constructor, and its private stage field is set
      // by reflection so that ProcessMessage sees AfterSerialize.
      var message = (SoapMessage)FormatterServices.GetUninitializedObject(typeof(SoapServerMessage));
      typeof(SoapMessage).GetField("stage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(message, SoapMessageStage.AfterSerialize);
      // The exception is attached only for a failed call, so the same fault text can also stand
      // for an ordinary reply.
      if (a_failed)
        message.Exception = new SoapException("Connection string Server=db;Password=secret is wrong", SoapException.ServerFaultCode);
      extension.ProcessMessage(message);

      return Encoding.UTF8.GetString(output.ToArray());
    }

    [Fact]
    public void SoapExtension_HidesTheExceptionTextInRelease()
    {
      var reply = Reply(ErrorLevel.Release, Fault, true);

      var document = new XmlDocument();
      // Characters before the first '<' are cut off so that LoadXml gets text that starts with the
      // XML declaration.
      document.LoadXml(reply.Substring(reply.IndexOf('<')));
      Assert.Equal("Wystąpił błąd usługi. Prosimy skontaktować się z administratorem systemu.", document.SelectSingleNode("//faultstring").InnerText);
      // Besides the replaced faultstring, the check covers the whole reply so the text cannot
      // survive anywhere else in it.
      Assert.DoesNotContain("secret", reply);
    }

    [Theory]
    [InlineData(ErrorLevel.Detailed, true)]
    [InlineData(ErrorLevel.Release, false)]
    public void SoapExtension_PassesOtherRepliesThrough(ErrorLevel a_level, bool a_failed)
    {
      var reply = Reply(a_level, Fault, a_failed);

      // In both cases the reply passes unchanged except for a trailing Environment.NewLine.
      Assert.Equal(Fault + Environment.NewLine, reply);
    }

    [Theory]
    [InlineData(ContextBoolean.ContextDependent, true)]
    [InlineData(ContextBoolean.ContextDependent, false)]
    [InlineData(ContextBoolean.True, false)]
    public void SoapExtension_AbandonsASessionOutsideDesignModeAndPassesTheFaultOn(ContextBoolean a_abandon, bool a_session)
    {
      // Cases: ContextDependent with a session expects it abandoned; ContextDependent without a
      // session and True without a session expect it left alone. Detailed level keeps the fault
      // text unchanged.
      TestSecurityConfiguration.Instance.SessionAbandonAfterException = a_abandon;
      var context = new HttpContext(new HttpRequest("service.asmx", "http://localhost/service.asmx", ""), new HttpResponse(new StringWriter()));
      // The container has id "s", a 20-minute timeout and a new in-process session with cookies.
      // It is attached to the context only when a_session is true, but it is checked either way.
      var session = new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
      if (a_session)
        SessionStateUtility.AddHttpSessionStateToContext(context, session);
      HttpContext.Current = context;
      try
      {
        Assert.Equal(Fault + Environment.NewLine, Reply(ErrorLevel.Detailed, Fault, true));
        Assert.Equal(a_session, session.IsAbandoned);
      }
      finally
      {
        // Runs even when an assertion fails, so later tests see no current context and the default
        // abandon setting.
        HttpContext.Current = null;
        TestSecurityConfiguration.Instance.SessionAbandonAfterException = ContextBoolean.False;
      }
    }

    [Fact]
    public void LoggingModule_GivesEachRequestItsOwnLogScope()
    {
      var module = new ContextLoggingHttpModule();
      // The begin and end handlers are private and are invoked with a null sender and empty
      // arguments.
      var begin = typeof(ContextLoggingHttpModule).GetMethod("OnBeginRequest", BindingFlags.NonPublic | BindingFlags.Instance);
      var end = typeof(ContextLoggingHttpModule).GetMethod("OnEndRequest", BindingFlags.NonPublic | BindingFlags.Instance);

      begin.Invoke(module, new object[] { null, EventArgs.Empty });
      ScopeContext.TryGetProperty("webContext", out var first);
      // A second begin without an end must give a new value, so each request gets its own scope.
      begin.Invoke(module, new object[] { null, EventArgs.Empty });
      ScopeContext.TryGetProperty("webContext", out var second);
      end.Invoke(module, new object[] { null, EventArgs.Empty });
      ScopeContext.TryGetProperty("webContext", out var after);

      // The value is "[WEB:" followed by 36 hex digits and dashes, the length of a Guid in its
      // standard form, and then "]".
      Assert.Matches(@"^\[WEB:[0-9a-f-]{36}\]$", (string)first);
      Assert.NotEqual(first, second);
      // After two begins, a single end leaves no webContext property at all.
      Assert.Null(after);
    }
  }
}
