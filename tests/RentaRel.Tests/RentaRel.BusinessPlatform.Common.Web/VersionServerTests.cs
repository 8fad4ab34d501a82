/*
 * Covers two web entry points. The web service proxy control answers a JSON method call carried in
 * the MethodCall query parameter, and the dynamic image handler serves bytes kept in the version
 * server. Call builds a request through TestWeb, runs only the control's init, and returns what
 * the response wrote. The image test registers an in-memory store before the handler runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy;
using RentaRel.BusinessPlatform.Common.Web.HttpHandler;
using RentaRel.Framework;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformCommonWeb
{
  /// <summary>
  /// The JSON call as the proxy control on a page serves it, and a user's image served from the version server.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class VersionServerTests
  {
    private sealed class Proxy : WebServiceProxyControl
    {
      /// <summary>
      /// OnInit is protected, so this wrapper exposes it. The tests run no other page stage, so
      /// whatever the proxy answers is written during init.
      /// </summary>
      public void Call() => OnInit(EventArgs.Empty);
    }

    private static string Call(string a_service)
    {
      var context = TestWeb.NewRequest("http://localhost/Orders.aspx?MethodCall=" + HttpUtility.UrlEncode(
        "{\"method\":\"Total\",\"requestId\":\"7\",\"service\":\"" + a_service + "\",\"parameters\":[[{\"Product\":\"a\",\"Quantity\":2}],10]}"));
      new Proxy { Classpath = typeof(OrdersJsonService).AssemblyQualifiedName }.Call();
      return context.Response.Output.ToString();
    }

    [Fact]
    public void ProxyControl_AnswersACallOfItsServiceAndLeavesOthersToThePage()
    {
      Assert.Contains("\"result\":12", Call("Shop.Orders"));
      // The call names a service other than the one this proxy answers, so nothing is written and
      // the output stays empty.
      Assert.Equal("", Call("Shop.Invoices"));
    }

    [Fact]
    public void ImageHandler_ServesTheStoredImageWithItsType()
    {
      var id = Guid.NewGuid();
      var image = new byte[] { 0x89, 0x50, 0x4e, 0x47 };
      var store = new InMemoryVersionServer();
      store.Save(new VersionInfo { Id = new VersionId(id) }, image);
      ObjectBuilder.RegisterInstance<IVersionServerContent>(store);
      TestWeb.SetGlobalAsaxType(typeof(TestGlobalAsax));
      var context = TestWeb.NewRequest("http://localhost/Images/UserDynamicImages/" + id + ".png");

      new ImageDynamicHandler().ProcessRequest(context);

      Assert.Equal("image/png", context.Response.ContentType);
      // Mono keeps the response body in its HttpResponseStream; GetData gives what was written.
      var stream = context.Response.OutputStream;
      Assert.Equal(image, ((MemoryStream)stream.GetType().GetMethod("GetData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(stream, null)).ToArray());
    }
  }
}
