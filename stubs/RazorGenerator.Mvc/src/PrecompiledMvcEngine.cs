// Stand-in for RazorGenerator.Mvc's PrecompiledMvcEngine (package RazorGenerator.Mvc, not served):
// a view engine over the Razor views compiled into an assembly, each view class carrying its
// virtual path in [PageVirtualPath]. It also serves those classes to Web Pages (start pages,
// layouts) as a virtual path factory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;

namespace RazorGenerator.Mvc {
  public class PrecompiledMvcEngine : VirtualPathProviderViewEngine, IVirtualPathFactory {
    private readonly Dictionary<string, Type> m_mappings;
    private readonly Assembly m_assembly;

    public PrecompiledMvcEngine(Assembly a_assembly) {
      m_assembly = a_assembly ?? throw new ArgumentNullException(nameof(a_assembly));
      m_mappings = a_assembly.GetTypes()
        .Where(a_type => typeof(WebPageRenderingBase).IsAssignableFrom(a_type))
        .Select(a_type => new { Type = a_type, Attribute = a_type.GetCustomAttribute<PageVirtualPathAttribute>() })
        .Where(a_item => a_item.Attribute != null)
        .ToDictionary(a_item => a_item.Attribute.VirtualPath, a_item => a_item.Type, StringComparer.OrdinalIgnoreCase);

      AreaViewLocationFormats = new[] { "~/Areas/{2}/Views/{1}/{0}.cshtml", "~/Areas/{2}/Views/Shared/{0}.cshtml" };
      AreaMasterLocationFormats = AreaViewLocationFormats;
      AreaPartialViewLocationFormats = AreaViewLocationFormats;
      ViewLocationFormats = new[] { "~/Views/{1}/{0}.cshtml", "~/Views/Shared/{0}.cshtml" };
      MasterLocationFormats = ViewLocationFormats;
      PartialViewLocationFormats = ViewLocationFormats;
      FileExtensions = new[] { "cshtml" };
    }

    /// <summary>
    /// When true, a precompiled view is used even where a file of the same path exists on disk.
    /// </summary>
    public bool PreemptPhysicalFiles { get; set; }

    /// <summary>
    /// When true, a file on disk written after the assembly is used instead of the precompiled view.
    /// </summary>
    public bool UsePhysicalViewsIfNewer { get; set; }

    protected override bool FileExists(ControllerContext a_controllerContext, string a_virtualPath) {
      if (!m_mappings.ContainsKey(a_virtualPath))
        return false;
      if (UsePhysicalViewsIfNewer && IsPhysicalFileNewer(a_virtualPath))
        return false;
      return PreemptPhysicalFiles || !PhysicalFileExists(a_virtualPath);
    }

    protected override IView CreatePartialView(ControllerContext a_controllerContext, string a_partialPath) =>
      new PrecompiledMvcView(a_partialPath, null, m_mappings[a_partialPath], false, FileExtensions);

    protected override IView CreateView(ControllerContext a_controllerContext, string a_viewPath, string a_masterPath) =>
      new PrecompiledMvcView(a_viewPath, a_masterPath, m_mappings[a_viewPath], true, FileExtensions);

    public bool Exists(string a_virtualPath) => m_mappings.ContainsKey(a_virtualPath);

    public object CreateInstance(string a_virtualPath) =>
      m_mappings.TryGetValue(a_virtualPath, out var type) ? Activator.CreateInstance(type) : null;

    private bool PhysicalFileExists(string a_virtualPath) {
      var physicalPath = MapPath(a_virtualPath);
      return physicalPath != null && File.Exists(physicalPath);
    }

    private bool IsPhysicalFileNewer(string a_virtualPath) {
      var physicalPath = MapPath(a_virtualPath);
      return physicalPath != null && File.Exists(physicalPath)
             && !string.IsNullOrEmpty(m_assembly.Location)
             && File.GetLastWriteTimeUtc(physicalPath) > File.GetLastWriteTimeUtc(m_assembly.Location);
    }

    private static string MapPath(string a_virtualPath) {
      var context = HttpContext.Current;
      return context == null ? null : context.Server.MapPath(a_virtualPath);
    }
  }

  /// <summary>
  /// Renders one precompiled view: creates the page class and runs it with its start pages and layout.
  /// </summary>
  public class PrecompiledMvcView : IView {
    private readonly Type m_type;
    private readonly bool m_runViewStartPages;
    private readonly string[] m_viewStartFileExtensions;

    public PrecompiledMvcView(string a_virtualPath, string a_masterPath, Type a_type, bool a_runViewStartPages, IEnumerable<string> a_fileExtensions) {
      VirtualPath = a_virtualPath;
      MasterPath = a_masterPath;
      m_type = a_type;
      m_runViewStartPages = a_runViewStartPages;
      m_viewStartFileExtensions = (a_fileExtensions ?? Enumerable.Empty<string>()).ToArray();
    }

    public string VirtualPath { get; }
    public string MasterPath { get; }

    public void Render(ViewContext a_viewContext, TextWriter a_writer) {
      var page = DependencyResolver.Current.GetService(m_type) as WebViewPage ?? Activator.CreateInstance(m_type) as WebViewPage;
      if (page == null)
        throw new InvalidOperationException($"The view '{VirtualPath}' is not a WebViewPage.");
      page.VirtualPath = VirtualPath;
      page.ViewContext = a_viewContext;
      page.ViewData = a_viewContext.ViewData;
      page.InitHelpers();
      if (!string.IsNullOrEmpty(MasterPath))
        page.Layout = MasterPath;

      WebPageRenderingBase startPage = null;
      if (m_runViewStartPages)
        startPage = StartPage.GetStartPage(page, "_ViewStart", m_viewStartFileExtensions);
      page.ExecutePageHierarchy(new WebPageContext(a_viewContext.HttpContext, null, null), a_writer, startPage);
    }
  }
}
