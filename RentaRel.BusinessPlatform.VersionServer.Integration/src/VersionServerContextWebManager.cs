using System.Web;
using System.Web.SessionState;

namespace RentaRel.BusinessPlatform.VersionServer.Integration {
  /// <summary>
  /// The version server context of a web session: a session the designer opened runs in design mode, in the
  /// designer's user and workspace.
  /// </summary>
  public static class VersionServerContextWebManager {
    /// <summary>The session key of the design mode flag (the key the web site's pages read).</summary>
    public const string DesignModeKey = "DESIGN_MODE";
    public const string DesignerUserKey = "DESIGNER_USER";
    public const string DesignerWorkspaceKey = "DESIGNER_WORKSPACE";

    /// <summary>
    /// Tells whether the session runs in design mode; without a session it does not.
    /// </summary>
    public static bool IsDesignMode(HttpSessionState a_session) {
      return a_session != null && (bool)(a_session[DesignModeKey] ?? false);
    }

    /// <summary>
    /// Puts the current session in design mode for the designer's user and workspace.
    /// </summary>
    public static void EstablishDesignerContext(string a_designerUserName, string a_designerWorkspace) {
      var session = HttpContext.Current.Session;
      session[DesignerUserKey] = a_designerUserName;
      session[DesignerWorkspaceKey] = a_designerWorkspace;
      session[DesignModeKey] = true;
    }
  }
}
