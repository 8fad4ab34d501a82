// Stands in for the VTS2 file resolution (VTS2.Core.Remote): package and data files are opened through one
// composite resolver, whose handlers each answer the paths they know.
using System;

namespace VTS2.Core.Remote {
  /// <summary>
  /// The VTS2 services of this process.
  /// </summary>
  public class App {
    public static App I { get; } = new App();

    public CompositeFileResolver CompositeFileResolver { get; } = new CompositeFileResolver();
  }

  /// <summary>
  /// A request to open a file; a handler that knows the path sets <see cref="Stream"/>.
  /// </summary>
  public class FileResolveEventArgs : EventArgs {
    public FileResolveEventArgs(string a_path) {
      Path = a_path;
    }

    public string Path { get; }

    public System.IO.Stream Stream { get; set; }
  }

  /// <summary>
  /// The handlers of a resolver.
  /// </summary>
  public class FileResolverHandlers {
    public event EventHandler<FileResolveEventArgs> Handlers;
  }

  /// <summary>
  /// Opens a file through its handlers.
  /// </summary>
  public class CompositeFileResolver {
    public FileResolverHandlers Handlers { get; } = new FileResolverHandlers();
  }
}
