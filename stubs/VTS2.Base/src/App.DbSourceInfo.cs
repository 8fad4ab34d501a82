// Stands in for VTS2.Base.App's data source information.
using BaseLib.DataSource;

namespace VTS2.Base {
  public partial class App {
    /// <summary>
    /// Gets the data sources and client endpoints of the process.
    /// </summary>
    public DbSourceInfo DbSourceInfo { get; } = new DbSourceInfo();
  }
}
