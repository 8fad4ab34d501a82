// Stands in for VTS2.Base.App's process-wide switches.
namespace VTS2.Base {
  public partial class App {
    /// <summary>
    /// Gets or sets whether packages need the runtime schema (SchemaRT) profile loaded.
    /// </summary>
    public static bool RequireRT { get; set; } = true;
  }
}
