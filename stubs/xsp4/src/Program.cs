// Stand-in for Debian's xsp4 web server (mono-xsp4 4.2 cannot start on Mono 6.8: its server class
// names Mono.Security.Protocol.Tls types that Mono.Security no longer has). Serves one ASP.NET
// application over plain HTTP with HttpListener:
//   xsp4.exe [--root DIR] [--address 127.0.0.1] [--port 8080] [--applications /:.] [--nonstop]
// The application runs in its own ASP.NET domain made by ApplicationHost; requests reach it through
// a worker request. A request path whose segment names a handler path of the site's httpHandlers
// (without wildcards) is split there: the rest is the request's PathInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;

namespace Xsp4 {
  public static class Program {
    public static int Main(string[] a_args) {
      var root = Directory.GetCurrentDirectory();
      var address = "0.0.0.0";
      var port = 8080;
      var nonstop = false;
      for (var index = 0; index < a_args.Length; index++) {
        switch (a_args[index]) {
          case "--root": root = Path.GetFullPath(a_args[++index]); break;
          case "--address": address = a_args[++index]; break;
          case "--port": port = int.Parse(a_args[++index]); break;
          case "--nonstop": nonstop = true; break;
          // The option's value is skipped and never read. xsp4 itself mounts each listed virtual
          // path on its directory; this stub always serves the single application at "/" from the
          // root directory.
          case "--applications": ++index; break;
          case "--verbose": break;
          default:
            Console.Error.WriteLine("Unknown option " + a_args[index]);
            return 2;
        }
      }

      var binDir = Path.Combine(root, "bin");
      var hostAssembly = typeof(Program).Assembly.Location;
      var copy = Path.Combine(binDir, Path.GetFileName(hostAssembly));
      // The application domain loads this assembly from the site's bin/.
      if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) < File.GetLastWriteTimeUtc(hostAssembly))
        File.Copy(hostAssembly, copy, true);

      var listener = new HttpListener();
      var prefix = $"http://{(address == "0.0.0.0" ? "+" : address)}:{port}/";
      listener.Prefixes.Add(prefix);
      listener.Start();
      Console.WriteLine($"Listening on address: {address}");
      Console.WriteLine($"Root directory: {root}");
      Console.WriteLine($"Listening on port: {port}");

      AppHost host = null;
      var hostLock = new object();
      new Thread(() => {
        while (listener.IsListening) {
          HttpListenerContext context;
          try {
            context = listener.GetContext();
          }
          catch (HttpListenerException) {
            break;
          }
          ThreadPool.QueueUserWorkItem(a_state => {
            AppHost current;
            lock (hostLock) {
              if (host == null || !IsAlive(host))
                host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), "/", root);
              current = host;
            }
            try {
              current.Process(new RequestData(context));
            }
            catch (Exception exception) {
              Console.Error.WriteLine(exception);
              context.Response.StatusCode = 500;
              context.Response.Close();
            }
          });
        }
      }) { IsBackground = true }.Start();

      if (nonstop) {
        Thread.Sleep(Timeout.Infinite);
      }
      Console.WriteLine("Hit Return to stop the server.");
      Console.ReadLine();
      listener.Stop();
      return 0;
    }

    /// <summary>
    /// Whether the application's domain still runs; ASP.NET ends it when the site's files change.
    /// </summary>
    private static bool IsAlive(AppHost a_host) {
      try {
        return a_host.IsAlive();
      }
      catch (AppDomainUnloadedException) {
        return false;
      }
      catch (System.Runtime.Remoting.RemotingException) {
        return false;
      }
    }
  }

  /// <summary>
  /// A request crossing into the application domain; the response is written back through it.
  /// </summary>
  public sealed class RequestData : MarshalByRefObject {
    private readonly HttpListenerContext m_context;

    public RequestData(HttpListenerContext a_context) {
      m_context = a_context;
      using (var body = new MemoryStream()) {
        a_context.Request.InputStream.CopyTo(body);
        Body = body.ToArray();
      }
    }

    public override object InitializeLifetimeService() => null;

    public string Method => m_context.Request.HttpMethod;
    public string RawUrl => m_context.Request.RawUrl;
    public string Path => m_context.Request.Url.AbsolutePath;
    public string Query => m_context.Request.Url.Query.TrimStart('?');
    public string Protocol => "HTTP/" + m_context.Request.ProtocolVersion;
    public string RemoteAddress => m_context.Request.RemoteEndPoint.Address.ToString();
    public int RemotePort => m_context.Request.RemoteEndPoint.Port;
    public string LocalAddress => m_context.Request.LocalEndPoint.Address.ToString();
    public int LocalPort => m_context.Request.LocalEndPoint.Port;
    public byte[] Body { get; }
    public string[][] Headers => m_context.Request.Headers.AllKeys.Select(a_key => new[] { a_key, m_context.Request.Headers[a_key] }).ToArray();

    public void SetStatus(int a_status, string a_description) {
      m_context.Response.StatusCode = a_status;
      m_context.Response.StatusDescription = a_description;
    }

    public void AddHeader(string a_name, string a_value) {
      if (string.Equals(a_name, "Content-Length", StringComparison.OrdinalIgnoreCase))
        m_context.Response.ContentLength64 = long.Parse(a_value);
      else if (string.Equals(a_name, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase) || string.Equals(a_name, "Connection", StringComparison.OrdinalIgnoreCase))
        return;
      else
        m_context.Response.Headers.Add(a_name, a_value);
    }

    public void Write(byte[] a_data, int a_length) => m_context.Response.OutputStream.Write(a_data, 0, a_length);

    public void End() {
      try {
        m_context.Response.Close();
      }
      catch (Exception) {
        // The client went away.
      }
    }
  }

  /// <summary>
  /// The ASP.NET application's side of the server.
  /// </summary>
  public sealed class AppHost : MarshalByRefObject {
    public override object InitializeLifetimeService() => null;

    public bool IsAlive() => true;


    public void Process(RequestData a_request) {
      try {
        HttpRuntime.ProcessRequest(new WorkerRequest(a_request));
      }
      finally {
        SynchronizationContext.SetSynchronizationContext(null);
      }
    }

    private static string[] Sm_handlerPaths;

    internal static string[] HandlerPaths {
      get {
        if (Sm_handlerPaths == null) {
          var section = WebConfigurationManager.GetSection("system.web/httpHandlers") as HttpHandlersSection;
          Sm_handlerPaths = section == null ? new string[0]
            : section.Handlers.Cast<HttpHandlerAction>().Select(a_handler => a_handler.Path).Where(a_path => a_path.IndexOfAny(new[] { '*', '?' }) < 0).ToArray();
        }
        return Sm_handlerPaths;
      }
    }
  }

  internal sealed class WorkerRequest : HttpWorkerRequest {
    private readonly RequestData m_request;
    private readonly Dictionary<string, string> m_headers;
    private readonly string m_filePath;
    private readonly string m_pathInfo;
    private bool m_headersSent;
    private readonly List<string[]> m_responseHeaders = new List<string[]>();
    private int m_status = 200;
    private string m_statusDescription = "OK";
    private bool m_chunked;
    private int m_chunkLeft;
    private string m_chunkLine = string.Empty;

    public WorkerRequest(RequestData a_request) {
      m_request = a_request;
      m_headers = a_request.Headers.ToDictionary(a_pair => a_pair[0], a_pair => a_pair[1], StringComparer.OrdinalIgnoreCase);
      m_filePath = a_request.Path;
      m_pathInfo = string.Empty;
      var segments = a_request.Path.Split('/');
      for (var index = 1; index < segments.Length - 1; index++) {
        // ... or a file of the site (a page's methods: Page.aspx/Method).
        if (AppHost.HandlerPaths.Contains(segments[index], StringComparer.OrdinalIgnoreCase) || File.Exists(MapPath(string.Join("/", segments.Take(index + 1))))) {
          m_filePath = string.Join("/", segments.Take(index + 1));
          m_pathInfo = "/" + string.Join("/", segments.Skip(index + 1));
          break;
        }
      }
    }

    public override string GetUriPath() => m_request.Path;
    public override string GetQueryString() => m_request.Query;
    public override string GetRawUrl() => m_request.RawUrl;
    public override string GetHttpVerbName() => m_request.Method;
    public override string GetHttpVersion() => m_request.Protocol;
    public override string GetRemoteAddress() => m_request.RemoteAddress;
    public override int GetRemotePort() => m_request.RemotePort;
    public override string GetLocalAddress() => m_request.LocalAddress;
    public override int GetLocalPort() => m_request.LocalPort;
    public override string GetFilePath() => m_filePath;
    public override string GetPathInfo() => m_pathInfo;
    public override string GetAppPath() => HttpRuntime.AppDomainAppVirtualPath;
    public override string GetAppPathTranslated() => HttpRuntime.AppDomainAppPath;
    public override string GetFilePathTranslated() => MapPath(m_filePath);
    public override string GetServerName() => m_headers.TryGetValue("Host", out var host) ? host.Split(':')[0] : m_request.LocalAddress;

    public override string MapPath(string a_virtualPath) {
      var relative = a_virtualPath.StartsWith(GetAppPath(), StringComparison.Ordinal) ? a_virtualPath.Substring(GetAppPath().Length) : a_virtualPath;
      return Path.Combine(HttpRuntime.AppDomainAppPath, relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
    }

    public override string GetKnownRequestHeader(int a_index) =>
      m_headers.TryGetValue(GetKnownRequestHeaderName(a_index), out var value) ? value : null;

    public override string GetUnknownRequestHeader(string a_name) => m_headers.TryGetValue(a_name, out var value) ? value : null;

    public override string[][] GetUnknownRequestHeaders() =>
      m_headers.Where(a_pair => GetKnownRequestHeaderIndex(a_pair.Key) < 0).Select(a_pair => new[] { a_pair.Key, a_pair.Value }).ToArray();

    public override byte[] GetPreloadedEntityBody() => m_request.Body;
    public override bool IsEntireEntityBodyIsPreloaded() => true;
    public override int GetPreloadedEntityBodyLength() => m_request.Body.Length;
    public override int ReadEntityBody(byte[] a_buffer, int a_size) => 0;

    public override void SendStatus(int a_statusCode, string a_statusDescription) {
      m_status = a_statusCode;
      m_statusDescription = a_statusDescription;
    }

    public override void SendKnownResponseHeader(int a_index, string a_value) => m_responseHeaders.Add(new[] { GetKnownResponseHeaderName(a_index), a_value });
    public override void SendUnknownResponseHeader(string a_name, string a_value) => m_responseHeaders.Add(new[] { a_name, a_value });

    private void SendHeaders() {
      if (m_headersSent)
        return;
      m_headersSent = true;
      m_request.SetStatus(m_status, m_statusDescription);
      foreach (var header in m_responseHeaders) {
        m_chunked |= string.Equals(header[0], "Transfer-Encoding", StringComparison.OrdinalIgnoreCase) && header[1] == "chunked";
        m_request.AddHeader(header[0], header[1]);
      }
    }

    public override void SendResponseFromMemory(byte[] a_data, int a_length) {
      SendHeaders();
      if (m_chunked)
        Unchunk(a_data, a_length);
      else if (a_length > 0)
        m_request.Write(a_length == a_data.Length ? a_data : a_data.Take(a_length).ToArray(), a_length);
    }

    /// <summary>
    /// Over HTTP/1.1 Mono's ASP.NET frames each flush as a chunk itself; the listener frames the body again, so the
    /// site's framing (size lines and the line ends after each chunk) is taken off here.
    /// </summary>
    private void Unchunk(byte[] a_data, int a_length) {
      for (var index = 0; index < a_length;) {
        if (m_chunkLeft > 0) {
          var count = Math.Min(m_chunkLeft, a_length - index);
          m_request.Write(a_data.Skip(index).Take(count).ToArray(), count);
          m_chunkLeft -= count;
          index += count;
        }
        else if (a_data[index++] != '\n')
          m_chunkLine += (char)a_data[index - 1];
        else {
          if (m_chunkLine.Trim().Length > 0)
            m_chunkLeft = Convert.ToInt32(m_chunkLine.Trim(), 16);
          m_chunkLine = string.Empty;
        }
      }
    }

    public override void SendResponseFromFile(string a_filename, long a_offset, long a_length) {
      using (var file = File.OpenRead(a_filename))
        SendResponseFromStream(file, a_offset, a_length);
    }

    public override void SendResponseFromFile(IntPtr a_handle, long a_offset, long a_length) {
      throw new NotSupportedException();
    }

    private void SendResponseFromStream(Stream a_stream, long a_offset, long a_length) {
      a_stream.Seek(a_offset, SeekOrigin.Begin);
      var buffer = new byte[a_length < 0 ? a_stream.Length - a_offset : a_length];
      var read = a_stream.Read(buffer, 0, buffer.Length);
      SendResponseFromMemory(buffer, read);
    }

    public override void FlushResponse(bool a_finalFlush) => SendHeaders();

    /// <summary>
    /// ASP.NET calls this on the request's thread with the request's context, before the pipeline runs.
    /// </summary>
    public override void SetEndOfSendNotification(EndOfSendNotification a_callback, object a_extraData) {
      if (a_extraData is HttpContext context)
        SynchronizationContext.SetSynchronizationContext(new RequestSynchronizationContext(context));
    }

    public override void EndOfRequest() {
      SendHeaders();
      m_request.End();
    }
  }

  /// <summary>
  /// The request's synchronization context, as ASP.NET on .NET gives one: code resumed after an await, and the
  /// pipeline resumed after an asynchronous handler, run with the request's HttpContext.Current (Mono's
  /// HttpApplication resumes on a pool thread without it).
  /// </summary>
  internal sealed class RequestSynchronizationContext : SynchronizationContext {
    private readonly HttpContext m_context;

    public RequestSynchronizationContext(HttpContext a_context) {
      m_context = a_context;
    }

    public override SynchronizationContext CreateCopy() => new RequestSynchronizationContext(m_context);

    public override void Post(SendOrPostCallback a_callback, object a_state) => base.Post(a_s => Send(a_callback, a_s), a_state);

    public override void Send(SendOrPostCallback a_callback, object a_state) {
      var previous = Current;
      var previousContext = HttpContext.Current;
      SetSynchronizationContext(this);
      HttpContext.Current = m_context;
      try {
        a_callback(a_state);
      }
      finally {
        HttpContext.Current = previousContext;
        SetSynchronizationContext(previous);
      }
    }
  }
}
