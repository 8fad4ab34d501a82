/*
 * Tests the list preview handler with hand-made ASP.NET requests. At builds a context from a
 * Request, attaches a shared session, makes the context current and installs a bare Page as the
 * running handler. A first At call gives NavigationManager a current request for generating the
 * handler's link; a second posts id=7 to that link, and ProcessRequest writes the preview form's
 * link to the response. Response.Flush runs before the output writer is read, since the response
 * is buffered until then.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Lists.Web.Handlers;
using RentaRel.BusinessPlatform.Web.Navigation.Utils;
using RentaRel.Framework;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformListsWeb
{
  public class PreviewHandlerTests
  {
    /// <summary>A request to the site at the root, posting a form when one is given.</summary>
    private sealed class Request : SimpleWorkerRequest
    {
      private readonly byte[] m_body;

      /// <summary>
      /// The link is split at ?: the path, without its leading slash, is the page, and the rest is
      /// the query string.
      /// </summary>
      public Request(string a_link, string a_form, TextWriter a_output)
        : base("/", AppDomain.CurrentDomain.BaseDirectory, a_link.Split('?')[0].TrimStart('/'), a_link.Contains("?") ? a_link.Split('?')[1] : "", a_output)
      {
        // A null form means a GET with no body; otherwise the body is the ASCII bytes of the form
        // text.
        m_body = a_form == null ? null : Encoding.ASCII.GetBytes(a_form);
      }

      public override string GetHttpVerbName() => m_body == null ? "GET" : "POST";
      public override byte[] GetPreloadedEntityBody() => m_body;
      /// <summary>
      /// The whole body is reported as preloaded, so the runtime does not try to read more of it.
      /// </summary>
      public override bool IsEntireEntityBodyIsPreloaded() => true;

      /// <summary>
      /// For a posted form, the content type and length are reported so ASP.NET parses the body
      /// into Request.Form. Other headers fall back to the base request.
      /// </summary>
      public override string GetKnownRequestHeader(int a_index) =>
        m_body != null && a_index == HeaderContentType ? "application/x-www-form-urlencoded"
        : m_body != null && a_index == HeaderContentLength ? m_body.Length.ToString() : base.GetKnownRequestHeader(a_index);
    }

    /// <summary>
    /// One session shared by every context that At builds: id s, 20-minute timeout, new,
    /// cookie-based, in-process, writable.
    /// </summary>
    private static readonly HttpSessionStateContainer Session = new HttpSessionStateContainer("s", new SessionStateItemCollection(),
      new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

    private static HttpContext At(string a_link, string a_form = null, TextWriter a_output = null)
    {
      var context = new HttpContext(new Request(a_link, a_form, a_output ?? new StringWriter()));
      SessionStateUtility.AddHttpSessionStateToContext(context, Session);
      HttpContext.Current = context;
      // Created without running its constructor; only its context and request fields are set.
      var page = (Page)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Page));
      typeof(Page).GetField("_context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context);
      typeof(Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context.Request);
      // PushHandler is internal to HttpContext; pushing the page makes it the context's current
      // handler.
      typeof(HttpContext).GetMethod("PushHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(context, new object[] { page });
      return context;
    }

    [Fact]
    public void PostedRowIsLinkedToThePreviewOfTheListsForm()
    {
      Fakes.Register();
      TestWeb.Security();
      ObjectBuilder.RegisterInstance<IFormParameters>(new FormParameters());
      ObjectBuilder.RegisterInstance<IAddressBuilder<ListWithPreviewHandlerNavigationData>>(new AddressBuilder());
      ObjectBuilder.RegisterInstance<IAddressBuilder<FormNavigationData>>(new AddressBuilder());
      At("/Pages/Welcome.aspx");
      var formId = new VersionId(Guid.NewGuid());
      // The handler's link is generated while the Welcome request is current.
      var handlerLink = NavigationManager.GenerateElementLink(new ListWithPreviewHandlerNavigationData { FormId = formId, Mode = DisplayMode.ReadOnly, Async = true });
      var output = new StringWriter();
      // The posted id=7 is the row whose form the preview should open.
      var context = At(handlerLink, "id=7", output);

      new PreviewHandler().ProcessRequest(context);
      context.Response.Flush();

      // The expected output is the form's own link for element 7, in preview, read-only and
      // asynchronous mode, with no popup kind. The element id appears in it as ElId=7.
      var expected = NavigationManager.GenerateElementLink(new FormNavigationData
      {
        FormId = formId, ElementId = "7", SimplePageMode = true, Async = true, FormMode = DisplayMode.ReadOnly, FormOpenType = FormOpenType.Preview
      }, PopupKind.None);
      Assert.Equal(expected, output.ToString());
      Assert.Contains("ElId=7", expected);
    }
  }
}
