/*
 * Tests run the forms web file handlers and the temporary file store against PostgreSQL through
 * simulated ASP.NET requests. The constructor registers security, the user manager and Npgsql data
 * contexts in ObjectBuilder, then runs forms_web.sql. NewRequest builds an HttpContext over an
 * UploadRequest that writes into the shared m_output, gives it a fresh in-process session and
 * makes it current. Run drives a handler and flushes its response. WithRecord gives a test its own
 * table for a new structure id and drops it afterwards.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Forms.Web.Handlers;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader;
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
  /// RentaRel.BusinessPlatform.Forms.Web's file handlers and temporary file store, as the business platform web site runs
  /// them after its licence check: a signed-in user, the business database on PostgreSQL.
  /// </summary>
  [Collection("RentaRel.Framework.Mvc web")]
  public class FormsWebHandlerTests
  {
    /// <summary>
    /// Every request of a test writes here; tests that make two requests clear it between them so
    /// each assertion sees one response.
    /// </summary>
    private readonly StringWriter m_output = new StringWriter();

    public FormsWebHandlerTests()
    {
      TestWeb.Security(a_encrypt: true);
      ObjectBuilder.RegisterType<IUserManager, ThreadUserManager>();
      // Both the default context and the temp file context are registered, each on PostgreSQL,
      // because the temp file code uses a context of its own name.
      foreach (var name in new[] { DataContext.DefaultName, TempFile.TEMP_FILE_DATA_CONTEXT })
      {
        ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(name);
        ObjectBuilder.RegisterType<IDataContextFactory, NpgsqlDataContextFactory>(name);
      }
      // The path climbs four directories from the test output folder to the forms project's sql
      // folder; xUnit builds the class anew for each test, so the script runs before every test.
      WorkflowDatabase.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "RentaRel.BusinessPlatform.Forms.Web", "sql", "forms_web.sql")));
    }

    /// <summary>
    /// A request for the page (site-relative) and query, served by a worker request, with a session.
    /// </summary>
    private HttpContext NewRequest(string a_pathAndQuery, string a_fileName = null, byte[] a_file = null)
    {
      // Splitting at most once keeps any later '?' inside the query, and the page loses its
      // leading slash because the worker request is rooted at "/"; "/lista.csv" gives page
      // "lista.csv" and query "".
      var parts = a_pathAndQuery.TrimStart('/').Split(new[] { '?' }, 2);
      var context = new HttpContext(new UploadRequest(parts[0], parts.Length > 1 ? parts[1] : "", m_output, a_fileName, a_file)) { ApplicationInstance = new HttpApplication() };
      // A random session id, a 20-minute timeout, cookies, in-process and writable; handlers read
      // uploader settings and export files from it.
      SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
        new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
      // Tests that discard the returned context still need it as HttpContext.Current for code run
      // later.
      HttpContext.Current = context;
      return context;
    }

    private HttpContext Run(IHttpHandler a_handler, string a_url, HttpContext a_context = null)
    {
      var context = a_context ?? NewRequest(a_url);
      // Ending the response aborts the thread; resetting the abort lets the test go on to flush
      // and assert.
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
      // The table name is derived from the structure id, so the handler finds the record through
      // the StructureId it is given.
      var table = DataModuleTables.GetTableName(structure);
      WorkflowDatabase.Execute($"CREATE TABLE {table} (ID SERIAL PRIMARY KEY, DOC_NAME TEXT, DOC_DATA BYTEA)");
      try
      {
        // RETURNING hands back the serial id that the test passes as ElementId.
        var id = Convert.ToInt32(WorkflowDatabase.Scalar($"INSERT INTO {table} (DOC_NAME, DOC_DATA) VALUES (@p0, @p1) RETURNING ID", a_name, a_data));
        using (SimpleDataContextManager.CreateScoped())
          a_test(structure, id);
      }
      finally
      {
        // Dropped in finally so a failing test leaves no table behind.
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
        // The record's name "umowa" has no extension; the test expects ".pdf" appended and the
        // name sent in the filename* form.
        Assert.Equal("attachment; filename*=UTF-8''umowa.pdf", context.Response.Headers["content-disposition"]);
      });
    }

    [Fact]
    public void BinaryDataPreview_ShowsTheBlobInline()
    {
      WithRecord("umowa.pdf", Encoding.ASCII.GetBytes("%PDF-1.4 test"), (structure, id) =>
      {
        // The page path is the file name, and here the blob data source is written with a
        // backslash instead of a dot.
        var context = Run(new BinaryDataPreview(), UrlEncryptor.EncryptUrl($"/umowa.pdf?StructureId={structure}&ElementId={id}&BlobDataSource=DOC\\DATA"));

        Assert.Equal("application/pdf", context.Response.ContentType);
      });
    }

    [Fact]
    public void BinaryDataPreview_AnImagesPageLeadsToTheImage()
    {
      WithRecord("logo.png", new byte[] { 0x89, 0x50, 0x4E, 0x47 }, (structure, id) =>
      {
        Run(new BinaryDataPreview(), UrlEncryptor.EncryptUrl($"/logo.png?StructureId={structure}&ElementId={id}&BlobDataSource=DOC.DATA&img=true"));
        // The first response is an HTML page; the first src attribute is taken and HTML-decoded
        // back into a usable URL for the second request.
        var src = HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(m_output.ToString(), "src=\"([^\"]*)\"").Groups[1].Value);
        m_output.GetStringBuilder().Clear();
        Run(new BinaryDataPreview(), src);

        // Following the page's link must give the image itself, not another page.
        Assert.DoesNotContain("<img", m_output.ToString());
      });
    }

    [Fact]
    public void BinaryDataPreview_AnUnsupportedFormatGetsAWellFormedWarning()
    {
      WithRecord("logo.svg", Encoding.ASCII.GetBytes("<svg/>"), (structure, id) =>
      {
        var context = Run(new BinaryDataPreview(), UrlEncryptor.EncryptUrl($"/logo.svg?StructureId={structure}&ElementId={id}&BlobDataSource=DOC.DATA"));

        // The warning must end with its table closed.
        Assert.EndsWith("</TD></TR></TABLE>", m_output.ToString());
      });
    }

    [Fact]
    public void Download_ServesACachedBlobWithoutADataSource()
    {
      // SetData returns the key; CachedBlobKey in place of a structure id makes the handler read
      // the cache instead of a table.
      var key = Download.CachedBlobs.SetData(new byte[] { 1, 2, 3 }, "raport.bin", false);

      var context = Run(new Download(), UrlEncryptor.EncryptUrl($"/Download.ashx?StructureId={Download.CachedBlobKey}&ElementId={key}"));

      Assert.Equal("attachment; filename*=UTF-8''raport.bin", context.Response.Headers["content-disposition"]);
    }

    [Fact]
    public void SessionFileDownload_ServesTheExportOnce()
    {
      var context = NewRequest("/lista.csv");
      // The export is stored under the page's file name as the session key.
      context.Session["lista.csv"] = new FileDetails(Encoding.UTF8.GetBytes("a;b"), "lista.csv", "text/csv", Encoding.UTF8);
      Run(new SessionFileDownloadHandler(), null, context);

      Assert.Equal("text/csv", context.Response.ContentType);
      // The entry is removed once served, so a second request would not find it.
      Assert.Null(context.Session["lista.csv"]);
    }

    [Fact]
    public void MultipleFileUpload_AnUploadIsKeptForTheForm_AStoredAttachmentIsDownloaded()
    {
      var instance = Guid.NewGuid();
      var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
      var structure = Guid.NewGuid();
      // The attachment list table is the structure's table name plus "_ATTACHMENTS", addressed
      // below as DOC.ATTACHMENTS.
      var list = DataModuleTables.GetTableName(structure) + "_ATTACHMENTS";
      WorkflowDatabase.Execute($"CREATE TABLE {list} (ID SERIAL PRIMARY KEY, NAME TEXT, CONTENT BYTEA)");
      try
      {
        using (SimpleDataContextManager.CreateScoped())
        {
          // The file name and bytes make this a POST whose name travels in the X-File-Name header.
          var upload = NewRequest(UrlEncryptor.EncryptUrl($"/MultipleFileUpload.ashx?Command=UploadFile&InstanceId={instance}"), "skan.png", png);
          var stored = Guid.NewGuid();
          var id = Convert.ToInt32(WorkflowDatabase.Scalar($"INSERT INTO {list} (NAME, CONTENT) VALUES ('umowa.txt', @p0) RETURNING ID", new byte[] { 1, 2, 3 }));
          // The uploader's settings live in the session under the instance id; LoadedFiles maps
          // the FileId used later to the stored row's ElementId.
          upload.Session[instance.ToString()] = new MultipleFileUploaderSessionData
          {
            FileExtensions = "pdf;png", StructureId = structure, ListDataSource = "DOC.ATTACHMENTS", FilePath = "DOC.ATTACHMENTS.CONTENT",
            FileNamePath = "DOC.ATTACHMENTS.NAME", LoadedFiles = new System.Collections.Generic.List<MultipleFileItem> { new MultipleFileItem { ElementId = id, FileId = stored } }
          };
          Run(new MultipleFileUploadHandler(), null, upload);
          // The accepted upload is kept in TEMP_FILE against the instance id as form entry.
          Assert.Equal("skan.png", WorkflowDatabase.Scalar("SELECT T_NAME FROM TEMP_FILE WHERE T_FORM_ENTRY_ID=@p0", instance));
          m_output.GetStringBuilder().Clear();

          var download = NewRequest(UrlEncryptor.EncryptUrl($"/MultipleFileUpload.ashx?Command=DownloadFile&InstanceId={instance}&FileId={stored}"));
          // Each NewRequest starts a fresh session, so the uploader data is copied over.
          download.Session[instance.ToString()] = upload.Session[instance.ToString()];
          Run(new MultipleFileUploadHandler(), null, download);

          Assert.Equal("attachment; filename*=UTF-8''umowa.txt", download.Response.Headers["content-disposition"]);
          // The row's content bytes 1, 2, 3 must end the response.
          Assert.EndsWith("\u0001\u0002\u0003", m_output.ToString());
        }
      }
      finally
      {
        WorkflowDatabase.Execute($"DROP TABLE {list}");
      }
    }

    [Fact]
    public void MultipleFileUpload_AFileOfAnExtensionNotAllowedIsRefused()
    {
      var instance = Guid.NewGuid();
      var upload = NewRequest(UrlEncryptor.EncryptUrl($"/MultipleFileUpload.ashx?Command=UploadFile&InstanceId={instance}"), "skan.exe", new byte[] { 0x4D, 0x5A, 0x90 });
      upload.Session[instance.ToString()] = new MultipleFileUploaderSessionData { FileExtensions = "pdf;png" };
      Run(new MultipleFileUploadHandler(), null, upload);

      // The refusal comes back as JSON whose "m" holds the localized message.
      Assert.Equal(Localization.FileExtensionIsNotAllowed, (string)Newtonsoft.Json.Linq.JObject.Parse(m_output.ToString())["m"]);
    }

    /// <summary>
    /// A request of the page and query; with a file, a POST of its bytes named in the X-File-Name header, as the
    /// uploader sends them.
    /// </summary>
    private sealed class UploadRequest : SimpleWorkerRequest
    {
      private readonly string m_fileName;
      private readonly byte[] m_file;

      public UploadRequest(string a_page, string a_query, TextWriter a_output, string a_fileName, byte[] a_file)
        : base("/", AppDomain.CurrentDomain.BaseDirectory, a_page, a_query, a_output)
      {
        m_fileName = a_fileName;
        m_file = a_file;
      }

      public override string GetHttpVerbName() => m_file == null ? "GET" : "POST";

      /// <summary>
      /// Only Content-Length is overridden, and only for a POST; every other known header comes
      /// from the base request.
      /// </summary>
      public override string GetKnownRequestHeader(int a_index) =>
        m_file != null && a_index == HeaderContentLength ? m_file.Length.ToString() : base.GetKnownRequestHeader(a_index);

      /// <summary>
      /// Null means no extra headers at all.
      /// </summary>
      public override string[][] GetUnknownRequestHeaders() => m_fileName == null ? null : new[] { new[] { "X-File-Name", m_fileName } };

      public override byte[] GetPreloadedEntityBody() => m_file;

      /// <summary>
      /// Declaring the whole body preloaded keeps the runtime from reading more of it from the
      /// worker request.
      /// </summary>
      public override bool IsEntireEntityBodyIsPreloaded() => m_file != null;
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
        // The same control gets two uploads of equal bytes, once with a full path and once with
        // the bare name.
        var file = new CacheFile(control, "C:\\skany\\skan.png", new MemoryStream(png));
        new CacheFile(control, "skan.png", new MemoryStream(png));
        Assert.Equal(png, file.GetFile());
        var cache = new System.Collections.Generic.Dictionary<Guid, TempFileInfo>();
        new TempFile().SetSessionForm(formEntry, new System.Collections.Generic.Dictionary<Guid, CacheFile> { [control] = file }, new System.Collections.Generic.List<Guid>(), cache);
        new TempFile().GetSessionForm(formEntry, cache);

        // The test expects the two uploads to leave one row for the control.
        Assert.Equal(1L, WorkflowDatabase.Scalar("SELECT COUNT(*) FROM TEMP_FILE WHERE T_CONTROL_INSTANCE_ID=@p0", control));
        // Restoring the form after saving it fills the cache by control id, and the expected name
        // is the bare file name.
        Assert.Equal("skan.png", cache[control].FileName);
      }
    }

    [Fact]
    public void TempFiles_TwoUploadsAlikeInTheirFirstBytes_EachKeepsItsOwnContent()
    {
      var control = Guid.NewGuid();
      // Both arrays are 9000 bytes and differ only in the last one.
      var first = new byte[9000];
      var second = new byte[9000];
      second[8999] = 1;
      NewRequest("/MultipleFileUpload.ashx");
      using (SimpleDataContextManager.CreateScoped())
      {
        new CacheFile(control, "a.bin", new MemoryStream(first));

        // The second upload must return its own bytes, not those of the first.
        Assert.Equal(second, new CacheFile(control, "b.bin", new MemoryStream(second)).GetFile());
      }
    }
  }
}
