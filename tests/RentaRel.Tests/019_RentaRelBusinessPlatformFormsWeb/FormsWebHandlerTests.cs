using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Forms.Web.Handlers;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.Export;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Mvc.Security;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.Tests.RentaRelFrameworkMvc;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformFormsWeb
{
  /// <summary>
  /// 019's file handlers and temporary file store, as the business platform web site runs them after its licence
  /// check: a signed-in user, the business database on PostgreSQL.
  /// </summary>
  [Collection("003 web")]
  public class FormsWebHandlerTests
  {
    private readonly StringWriter m_output = new StringWriter();

    public FormsWebHandlerTests()
    {
      TestWeb.Security(a_encrypt: true);
      ObjectBuilder.RegisterType<IUserManager, ThreadUserManager>();
      foreach (var name in new[] { DataContext.DefaultName, TempFile.TEMP_FILE_DATA_CONTEXT })
      {
        ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(name);
        ObjectBuilder.RegisterType<IDataContextFactory, NpgsqlDataContextFactory>(name);
      }
      WorkflowDatabase.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "019_RentaRelBusinessPlatformFormsWeb", "sql", "forms_web.sql")));
    }

    /// <summary>
    /// A request for the page (site-relative) and query, served by a worker request, with a session.
    /// </summary>
    private HttpContext NewRequest(string a_pathAndQuery)
    {
      var parts = a_pathAndQuery.TrimStart('/').Split(new[] { '?' }, 2);
      var context = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, parts[0], parts.Length > 1 ? parts[1] : "", m_output));
      SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
        new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
      HttpContext.Current = context;
      return context;
    }

    private HttpContext Run(IHttpHandler a_handler, string a_url, HttpContext a_context = null)
    {
      var context = a_context ?? NewRequest(a_url);
      try { a_handler.ProcessRequest(context); }
      catch (ThreadAbortException) { Thread.ResetAbort(); }
      // The host ends the request: what the handler wrote reaches the worker request's output.
      context.Response.Flush();
      return context;
    }

    /// <summary>
    /// Runs the test on a record (DOC_NAME, DOC_DATA) of a data structure's own table, made for the test.
    /// </summary>
    private void WithRecord(string a_name, byte[] a_data, Action<Guid, int> a_test)
    {
      var structure = Guid.NewGuid();
      var table = DataModuleTables.GetTableName(structure);
      WorkflowDatabase.Execute($"CREATE TABLE {table} (ID SERIAL PRIMARY KEY, DOC_NAME TEXT, DOC_DATA BYTEA)");
      try
      {
        var id = Convert.ToInt32(WorkflowDatabase.Scalar($"INSERT INTO {table} (DOC_NAME, DOC_DATA) VALUES (@p0, @p1) RETURNING ID", a_name, a_data));
        using (SimpleDataContextManager.CreateScoped())
          a_test(structure, id);
      }
      finally
      {
        WorkflowDatabase.Execute($"DROP TABLE {table}");
      }
    }

    [Fact]
    public void Download_ServesTheBlobFieldOfARecord()
    {
      WithRecord("umowa", Encoding.ASCII.GetBytes("%PDF-1.4 test"), (structure, id) =>
      {
        var context = Run(new Download(), UrlEncryptor.EncryptUrl($"/Download.ashx?StructureId={structure}&ElementId={id}&DataSource=DOC.NAME&BlobDataSource=DOC.DATA"));

        Assert.Equal("application/pdf", context.Response.ContentType);
        Assert.Equal("attachment; filename*=UTF-8''umowa.pdf", context.Response.Headers["content-disposition"]);
      });
    }

    [Fact]
    public void BinaryDataPreview_ShowsTheBlobInline()
    {
      WithRecord("umowa.pdf", Encoding.ASCII.GetBytes("%PDF-1.4 test"), (structure, id) =>
      {
        var context = Run(new BinaryDataPreview(), UrlEncryptor.EncryptUrl($"/umowa.pdf?StructureId={structure}&ElementId={id}&BlobDataSource=DOC\\DATA"));

        Assert.Equal("application/pdf", context.Response.ContentType);
      });
    }

    [Fact]
    public void BinaryDataPreview_AnUnsupportedFormatGetsAWellFormedWarning()
    {
      WithRecord("logo.svg", Encoding.ASCII.GetBytes("<svg/>"), (structure, id) =>
      {
        var context = Run(new BinaryDataPreview(), UrlEncryptor.EncryptUrl($"/logo.svg?StructureId={structure}&ElementId={id}&BlobDataSource=DOC.DATA"));

        Assert.EndsWith("</TD></TR></TABLE>", m_output.ToString());
      });
    }

    [Fact]
    public void Download_ServesACachedBlobWithoutADataSource()
    {
      var key = Download.CachedBlobs.SetData(new byte[] { 1, 2, 3 }, "raport.bin", false);

      var context = Run(new Download(), UrlEncryptor.EncryptUrl($"/Download.ashx?StructureId={Download.CachedBlobKey}&ElementId={key}"));

      Assert.Equal("attachment; filename*=UTF-8''raport.bin", context.Response.Headers["content-disposition"]);
    }

    [Fact]
    public void SessionFileDownload_ServesTheExportOnce()
    {
      var context = NewRequest("/lista.csv");
      context.Session["lista.csv"] = new FileDetails(Encoding.UTF8.GetBytes("a;b"), "lista.csv", "text/csv", Encoding.UTF8);
      Run(new SessionFileDownloadHandler(), null, context);

      Assert.Equal("text/csv", context.Response.ContentType);
      Assert.Null(context.Session["lista.csv"]);
    }

    [Fact]
    public void TempFiles_AnUploadKeptOnceIsSavedWithItsFormEntry()
    {
      var control = Guid.NewGuid();
      var formEntry = Guid.NewGuid();
      var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 7 };
      NewRequest("/MultipleFileUpload.ashx");
      using (SimpleDataContextManager.CreateScoped())
      {
        var file = new CacheFile(control, "C:\\skany\\skan.png", new MemoryStream(png));
        new CacheFile(control, "skan.png", new MemoryStream(png));
        Assert.Equal(png, file.GetFile());
        var cache = new System.Collections.Generic.Dictionary<Guid, TempFileInfo>();
        new TempFile().SetSessionForm(formEntry, new System.Collections.Generic.Dictionary<Guid, CacheFile> { [control] = file }, new System.Collections.Generic.List<Guid>(), cache);
        new TempFile().GetSessionForm(formEntry, cache);

        Assert.Equal(1L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM TEMP_FILE WHERE T_CONTROL_INSTANCE_ID=@p0", control));
        Assert.Equal("skan.png", cache[control].FileName);
      }
    }
  }
}
