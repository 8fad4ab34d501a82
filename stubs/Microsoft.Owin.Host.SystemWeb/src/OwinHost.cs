// Stand-in for Katana's System.Web host (package Microsoft.Owin.Host.SystemWeb, not served): finds
// the site's OWIN start-up class (OwinStartupAttribute, else the class Startup in the namespace named
// after its assembly), builds its pipeline once, runs it for every request when ASP.NET
// authenticates the request, and calls the callbacks registered under "server.OnSendingHeaders"
// before the response is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using Owin;

[assembly: PreApplicationStartMethod(typeof(Microsoft.Owin.Host.SystemWeb.PreApplicationStart), "Initialize")]

namespace Microsoft.Owin {
  /// <summary>
  /// Names the OWIN start-up class of an assembly.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class OwinStartupAttribute : Attribute {
    public OwinStartupAttribute(Type a_startupType) {
      StartupType = a_startupType;
    }

    public Type StartupType { get; }
  }
}

namespace Microsoft.Owin.Host.SystemWeb {
  public static class PreApplicationStart {
    /// <summary>
    /// Registers the module that runs the OWIN pipeline.
    /// </summary>
    public static void Initialize() {
      HttpApplication.RegisterModule(typeof(OwinHttpModule));
    }
  }

  /// <summary>
  /// Builds an OWIN pipeline out of <see cref="OwinMiddleware"/> types and
  /// <c>Func&lt;OwinMiddleware, OwinMiddleware&gt;</c> delegates.
  /// </summary>
  public sealed class OwinAppBuilder : IAppBuilder {
    private readonly List<Func<OwinMiddleware, OwinMiddleware>> m_steps = new List<Func<OwinMiddleware, OwinMiddleware>>();

    public OwinAppBuilder() : this(new Dictionary<string, object>(StringComparer.Ordinal)) {
    }

    private OwinAppBuilder(IDictionary<string, object> a_properties) {
      Properties = a_properties;
    }

    public IDictionary<string, object> Properties { get; }

    public IAppBuilder Use(object a_middleware, params object[] a_args) {
      switch (a_middleware) {
        case Func<OwinMiddleware, OwinMiddleware> factory:
          m_steps.Add(factory);
          break;
        case Type type when typeof(OwinMiddleware).IsAssignableFrom(type):
          m_steps.Add(a_next => (OwinMiddleware)Activator.CreateInstance(type, new object[] { a_next }.Concat(a_args ?? new object[0]).ToArray()));
          break;
        default:
          throw new NotSupportedException($"The middleware {a_middleware} is not supported by this host.");
      }
      return this;
    }

    public object Build(Type a_returnType) {
      OwinMiddleware next = new EndOfPipeline();
      for (var index = m_steps.Count - 1; index >= 0; index--)
        next = m_steps[index](next);
      return next;
    }

    public IAppBuilder New() => new OwinAppBuilder(Properties);

    private sealed class EndOfPipeline : OwinMiddleware {
      public EndOfPipeline() : base(null) {
      }

      public override Task Invoke(IOwinContext a_context) => Task.CompletedTask;
    }
  }

  /// <summary>
  /// Runs the site's OWIN pipeline in the ASP.NET request.
  /// </summary>
  public sealed class OwinHttpModule : IHttpModule {
    private const string SENDING_HEADERS_KEY = "server.OnSendingHeaders";
    private const string CALLBACKS_ITEM = "Owin.SendingHeadersCallbacks";
    private static readonly object Sm_lock = new object();
    private static OwinMiddleware Sm_pipeline;

    public void Init(HttpApplication a_application) {
      a_application.AuthenticateRequest += (a_sender, a_args) => Run(((HttpApplication)a_sender).Context);
      a_application.PreSendRequestHeaders += (a_sender, a_args) => SendingHeaders(((HttpApplication)a_sender).Context);
      a_application.EndRequest += (a_sender, a_args) => SendingHeaders(((HttpApplication)a_sender).Context);
    }

    public void Dispose() {
    }

    private static OwinMiddleware Pipeline {
      get {
        lock (Sm_lock) {
          if (Sm_pipeline == null) {
            var builder = new OwinAppBuilder();
            var startupType = FindStartupType();
            if (startupType != null) {
              var startup = Activator.CreateInstance(startupType);
              startupType.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(startup, new object[] { builder });
            }
            Sm_pipeline = (OwinMiddleware)builder.Build(typeof(OwinMiddleware));
          }
          return Sm_pipeline;
        }
      }
    }

    private static Type FindStartupType() {
      var assemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToList();
      var named = assemblies.SelectMany(a_assembly => a_assembly.GetCustomAttributes<OwinStartupAttribute>()).FirstOrDefault();
      if (named != null)
        return named.StartupType;
      return assemblies.Select(a_assembly => a_assembly.GetType(a_assembly.GetName().Name + ".Startup", false)).FirstOrDefault(a_type => a_type != null);
    }

    /// <summary>
    /// Runs the pipeline for the request; the request waits for it.
    /// </summary>
    private static void Run(HttpContext a_context) {
      var owin = a_context.GetOwinContext();
      var callbacks = new List<Tuple<Action<object>, object>>();
      a_context.Items[CALLBACKS_ITEM] = callbacks;
      owin.Environment[SENDING_HEADERS_KEY] = new Action<Action<object>, object>((a_callback, a_state) => callbacks.Add(Tuple.Create(a_callback, a_state)));
      var pipeline = Pipeline;
      pipeline.Invoke(owin).GetAwaiter().GetResult();
    }

    private static void SendingHeaders(HttpContext a_context) {
      if (!(a_context.Items[CALLBACKS_ITEM] is List<Tuple<Action<object>, object>> callbacks))
        return;
      a_context.Items.Remove(CALLBACKS_ITEM);
      // ASP.NET on .NET shows cookies added to the response in the request's cookies as well;
      // Mono's does not, so the callbacks get them copied here.
      var response = a_context.Response.Cookies;
      for (var index = 0; index < response.Count; index++)
        a_context.Request.Cookies.Set(response[index]);
      for (var index = callbacks.Count - 1; index >= 0; index--)
        callbacks[index].Item1(callbacks[index].Item2);
    }
  }
}
