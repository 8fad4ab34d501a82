/*
 * Sends log requests to the browser logging handler and reads what NLog receives, through an
 * in-memory target added to the current configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using NLog;
using NLog.Config;
using NLog.Targets;
using RentaRel.BusinessPlatform.Web.WebLogger;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  public class WebLoggerTests {
    private static HttpContext Request(string a_query) =>
      new HttpContext(new HttpRequest("WebLogger.ashx", "http://localhost/WebLogger.ashx", a_query), new HttpResponse(new StringWriter()));

    [Fact]
    public void BrowserMessageIsLoggedAtItsLevelWithoutMarkup() {
      var target = new MemoryTarget { Layout = "${level}|${message}" };
      var config = LogManager.Configuration ?? new LoggingConfiguration();
      config.AddRuleForAllLevels(target);
      // Assigning the configuration back makes NLog apply the new rule.
      LogManager.Configuration = config;
      // A unique id picks this test's line out of anything else that is logged.
      var id = Guid.NewGuid().ToString("N");

      // The message is URL-encoded twice yet is logged as plain text, so both layers are decoded
      // on the way.
      new BusinessPlatform.Web.Controls.Handlers.WebLogger().ProcessRequest(
        Request("logLevel=Warning&logMessage=" + HttpUtility.UrlEncode(HttpUtility.UrlEncode("[JavaScript] " + id + " <script>x</script>"))));

      // Warning is logged as NLog's Warn, and the angle brackets become underscores.
      Assert.Contains("Warn|[JavaScript] " + id + " _script_x_/script_", target.Logs.ToList());
      // The level name is case-sensitive: "warning" is refused with WebLoggerException.
      Assert.Throws<WebLoggerException>(() => new BusinessPlatform.Web.Controls.Handlers.WebLogger().ProcessRequest(Request("logLevel=warning&logMessage=x")));
    }
  }
}
